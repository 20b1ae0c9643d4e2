using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Seldatec.Grover.GroverScript
{
    /// <summary>
    /// The way effects are built - you start off with a Node class - from there you can search for
    /// commands and parameters pretty easily.
    /// </summary>
    public class GEffectNode:GScriptableObject
    {
        private Dictionary<string, string> m_Commands = new Dictionary<string, string>();
        
        public GEffectNode()
        {}

        /// <summary>
        /// Returns the command for a parameter as a string
        /// </summary>
        public string GetValue(string paramName)
        {
            try
            {
                // Any lookup failure, including a null name, is rethrown as ApplicationException
                // that names the parameter.
                return m_Commands[paramName];
            }
            catch (Exception)
            {
                throw new ApplicationException("Missing parameter: " + paramName);
            }           
        }

        /// <summary>
        /// Returns the command in the parameter as a Bool
        /// </summary>
        public bool GetValueAsBoolean(string paramName)
        {
            string v = GetValue(paramName);
            // Matching ignores case and surrounding spaces. Any text outside the two lists throws.
            v = v.Trim().ToLower();
            if (v == "true" || v == "t" || v == "1" || v == "yes" || v == "+")
            {
                return true;
            }
            if (v == "false" || v == "f" || v == "0" || v == "no" || v == "-")
            {
                return false;
            }
            throw new ArgumentOutOfRangeException("Boolean value is not recognised");
        }

        /// <summary>
        /// Returns the command in the parameter as an int. Caters for cases where you want to 
        /// use a variable or expression to set an int.
        /// </summary>
        public int GetValueAsInt(string paramName)
        {
            // Ints and floats go through GVars evaluation, so variables and expressions are
            // allowed.
            return GVars.EvalAsInt(GetValue(paramName));
        }

        /// <summary>
        /// Returns the command in the parameter as a long
        /// </summary>
        public long GetValueAsLong(string paramName)
        {
            // Long values are parsed as a plain literal only, so variables and expressions are not
            // accepted here.
            return Int64.Parse(GetValue(paramName));
        }

        /// <summary>
        /// Returns the command in the parameter as a float
        /// </summary>
        public float GetValueAsFloat(string paramName)
        {
            return GVars.EvalAsFloat(GetValue(paramName));
        }

        /// <summary>
        /// Adds a parameter and its value.
        /// </summary>
        public void AddCommand(string paramName, string Value)
        {
            // A parameter name that is already present makes Dictionary.Add throw.
            m_Commands.Add(paramName, Value);
        }

        /// <summary>
        /// Returns names that map to a centered centre parameter.
        /// </summary>
        public bool GetValueAsCentre(string paramName)
        {
            // Any value other than the three keywords returns false instead of throwing.
            string s = GetValue(paramName).ToLower().Trim();
            if (s == "centre") return true;
            if (s == "center") return true;
            if (s == "middle") return true;

            return false;
        }

        /// <summary>
        /// Returns the command in the parameter as a Color type object. Instead of using hex codes,
        /// the bracket syntax is preferred, ie, Color(R,G,B) or Color(R,G,B,A). You can use variables
        /// to set these parameters.
        ///
        /// EG 
        ///
        /// SetVar R 255
        /// SetVar G 255
        /// SetVar B 255
        /// SetVar A 255
        ///
        /// Parameter Color=(R,G,B,A)
        /// </summary>
        public Color GetValueAsColor(string paramName)
        {
            string v = GetValue(paramName);
            v = v.Trim().ToLower();
            // Hex values are handed to ToColor after being lowercased.
            if (v.Trim().StartsWith("#"))
            {
                return v.ToColor();
            }
            else if (v.Trim().StartsWith("("))
            {
                // This strips the first and last characters on the assumption that they are the
                // brackets. A value without a closing bracket loses its last character instead.
                v = v.Substring(1, v.Length - 2);
                string[] pos = v.Split(',');
                // Components are evaluated as ints, so a three-part value gets an alpha of 255
                // from the Color constructor.
                if (pos.Length == 4)
                {
                    return new Color(GVars.EvalAsInt(pos[0]), GVars.EvalAsInt(pos[1]), GVars.EvalAsInt(pos[2]), GVars.EvalAsInt(pos[3]));
                }
                else if (pos.Length == 3)
                {
                    return new Color(GVars.EvalAsInt(pos[0]), GVars.EvalAsInt(pos[1]), GVars.EvalAsInt(pos[2]));
                }
            }
            throw new ApplicationException("Syntax Error. Vector is not in correct format:" + paramName + " with value " + v + " could not be processed.\nShould be in #RRGGBB or #RRGGBBAA or (r,g,b) or (r,g,b,a) formats.");
        }

        /// <summary>
        /// Returns the command in the parameter as a Rectangle type object. Instead of using hex codes,
        /// the bracket syntax is preferred, ie, Rectangle(x,y,width,height). You can use variables
        /// to set these parameters.
        ///
        /// EG 
        ///
        /// SetVar x 15
        /// SetVar y 200
        /// SetVar w 255
        /// SetVar h 255
        ///
        /// Parameter Rectangle=(x,y,w,h)
        /// </summary>
        public Rectangle GetValueAsRectangle(string paramName)
        {
            string v = GetValue(paramName);
            v = v.Trim().ToLower();
            //Bracket syntax
            if (v.Trim().StartsWith("("))
            {
                v = v.Substring(1, v.Length - 2);
                string[] pos = v.Split(',');
                if (pos.Length == 4)
                {
                    return new Rectangle(GVars.EvalAsInt(pos[0]), GVars.EvalAsInt(pos[1]), GVars.EvalAsInt(pos[2]), GVars.EvalAsInt(pos[3]));
                }
                else if (pos.Length == 2)
                {
                    return new Rectangle(0, 0, GVars.EvalAsInt(pos[0]), GVars.EvalAsInt(pos[1]));
                }
            }
            throw new ApplicationException("Syntax Error. Rectangle is not in correct format:" + paramName + " with value " + v + " could not be processed.\nShould be in format (A,B,C,D) where A,B,C and D are integer numbers.");
        }

        /// <summary>
        /// Returns the command in the parameter as a Vector2 type object. Instead of using hex codes,
        /// the bracket syntax is preferred, ie, Vector2(x,y). You can use variables
        /// to set these parameters.
        ///
        /// EG 
        ///
        /// SetVar x 15
        /// SetVar y 200
        ///
        /// Parameter Position=(x,y)
        /// </summary> 
        public Vector2 GetValueAsVector2(string paramName)
        {
            string v = GetValue(paramName);
            v = v.Trim().ToLower();
            //Bracket syntax
            if (v.Trim().StartsWith("("))
            {
                v = v.Substring(1, v.Length - 2);
                string[] pos = v.Split(',');
                if (pos.Length == 2)
                {
                    return new Vector2(GVars.EvalAsFloat(pos[0]), GVars.EvalAsFloat(pos[1]));
                }
            }
            throw new ApplicationException("Syntax Error. Vector is not in correct format:" + paramName + " with value " + v + " could not be processed.\nShould be in format (A,B) where A and B are floating point numbers.");
        }

        /// <summary>
        /// Returns the command in the parameter as a Vector3 type object. Instead of using hex codes,
        /// the bracket syntax is preferred, ie, Vector3(x,y,z). You can use variables
        /// to set these parameters.
        ///
        /// EG 
        ///
        /// SetVar x 15
        /// SetVar y 200
        /// SetVar z 25
        ///
        /// Parameter Position=(x,y,z)
        /// </summary>
        public Vector3 GetValueAsVector3(string paramName)
        {
            string v = GetValue(paramName);
            v = v.Trim().ToLower();
            //Bracket syntax
            if (v.Trim().StartsWith("("))
            {
                v = v.Substring(1, v.Length - 2);
                string[] pos = v.Split(',');
                if (pos.Length == 3)
                {
                    return new Vector3(GVars.EvalAsFloat(pos[0]), GVars.EvalAsFloat(pos[1]), GVars.EvalAsFloat(pos[2]));
                }
            }
            throw new ApplicationException("Syntax Error. Vector is not in correct format:" + paramName + " with value " + v + " could not be processed.\nShould be in format (A,B,C) where A, B and C are floating point numbers.");
        }

        /// <summary>
        /// Returns the command in the parameter as a Vector4 type object. Instead of using hex codes,
        /// the bracket syntax is preferred, ie, Vector4(x,y,z,w). You can use variables
        /// to set these parameters.
        ///
        /// EG 
        ///
        /// SetVar x 15
        /// SetVar y 200
        /// SetVar z 25
        /// SetVar w 280
        ///
        /// Parameter Position=(x,y,z,w)
        /// </summary> 
        public Vector4 GetValueAsVector4(string paramName)
        {
            string v = GetValue(paramName);
            v = v.Trim().ToLower();
            //Bracket syntax
            if (v.Trim().StartsWith("("))
            {
                v = v.Substring(1, v.Length - 2);
                string[] pos = v.Split(',');
                if (pos.Length == 4)
                {
                    return new Vector4(GVars.EvalAsFloat(pos[0]), GVars.EvalAsFloat(pos[1]), GVars.EvalAsFloat(pos[2]), GVars.EvalAsFloat(pos[3]));
                }
            }
            throw new ApplicationException("Syntax Error. Vector is not in correct format:" + paramName + " with value " + v + " could not be processed.\nShould be in format (A,B,C,D) where A,B,C and D are floating point numbers.");
        }

        /// <summary>
        /// Returns the command in the parameter as a Vector2[] type object. This is an expensive function
        /// but contexts in it that iterates, defines and subsequently evaluate parameters into the
        /// GVars namespace for the effect.
        /// 
        /// When you define this format, it iterates through using C Loop like logic to generate values
        /// of x and y that are then converted into a Vector2 object and then returned as an array of
        /// Vector2 objects. This example would generate a diagonal line:
        /// 
        /// SetVar i 0
        /// DataSet=([i=0->200;i/10],[i=0->200;i/10])
        ///
        /// It will create a data set that forms a 20 pixel wide, diagonal line.
        ///
        /// You can also supply simple number sets delimiting values with : and use the Vector2 notation,
        /// this will then be converted to a similar Vector2 object which can then be used again. That way,
        /// you can use 1D data scatter plots for the purpose of generating defined 2D paths of travel.
        ///
        /// DataSet=(0:1:2:3:4:5:6,1)
        /// </summary>  
        public Vector2[] GetDatasetAsVector2(string paramName)
        {
            string v = GetValue(paramName);
            v = v.Trim().ToLower();
            //Bracket syntax
            if (v.Trim().StartsWith("("))
            {
                v = v.Substring(1, v.Length - 2);
                string[] pos = v.Split(',');
                // Splitting on commas means a loop formula may not contain a comma, or the part
                // count will be wrong.
                if (pos.Length == 2)
                {
                    List<double> x;
                    List<double> y;

                    x = BuildDataSet(pos[0]);
                    y = BuildDataSet(pos[1]);
                    // Both axes must produce the same number of values, since the points are
                    // paired by index.
                    if (x.Count != y.Count)
                    {
                        throw new ApplicationException("Formula out of sync error. You need to ensure your loops " +
                            "have the same number of steps. " +
                            "a="+x.Count.ToString() + 
                            " b="+y.Count.ToString());                        
                    }
                    else
                    {
                        List<Vector2> Vectors = new List<Vector2>();
                        for (int i = 0; i < x.Count; i++)
                        {
                            Vectors.Add(new Vector2((float)x[i], (float)y[i]));
                        }
                        return Vectors.ToArray();
                    }
                }
            }
            throw new ApplicationException("Syntax Error. Vector is not in correct format:" + paramName + " with value " + v +
                " could not be processed.\nShould be in format ([iterator=0->100:step 1:formula],[iterator=0->100:step 1:formula])");
        }
        /// <summary>
        /// Converts a C FOR loop like piece of code for iteration and evaluation of values within
        /// the GVars namespace.
        /// </summary>
        private List<double> BuildDataSet(string src)
        {
            if (src.Trim().StartsWith("["))
            {
                // The inner text is split on ';' into "var=start->end", an optional "step n", and
                // the formula last.
                src = src.Substring(1, src.Length - 2);

                string[] sects = src.Split(';');

                //This is the iterator portion
                string[] firstHalf = sects[0].Split('=');

                //Evaluating the iterator variable
                string varName = firstHalf[0].Trim();

                //Evaluating the start and end parameters
                double start;
                double end;
                // "->" is replaced with a comma, so "0->200" reads as start 0 and end 200.
                string[] parts = firstHalf[1].Trim().Replace("->", ",").Split(',');
                start = GVars.EvalAsDouble(parts[0].Trim());
                end = GVars.EvalAsDouble(parts[1].Trim());

                //Evaluating the act
                string actPart = sects[sects.Length - 1];

                //What if its a step bit?
                double step = 1;
                // A step is used only when there are exactly three sections. Otherwise the default
                // step of 1 is used.
                if (sects.Length == 3)
                {
                    step = GVars.EvalAsDouble(sects[1].ToLower().Replace("step", "").Replace("=", "").Trim());
                }

                // A step of zero or less would never reach the end.
                if (step <= 0 && start <= end)
                {
                    throw new ApplicationException("Syntax Error. Loop step must be above zero: " + src);
                }

                List<double> results = new List<double>();
                // The end value is inclusive. For example, 0->200 with step 1 gives 201 values.
                // Because the counter is a double, fractional steps can drift and miss the end
                // value.
                for (double i = start; i <= end; i = i + step)
                {
                    // The loop variable is written into GVars as a string before each evaluation,
                    // and it keeps its last value after the loop ends.
                    GVars.Add(varName, i.ToString(CultureInfo.InvariantCulture));
                    results.Add(GVars.EvalAsDouble(actPart));
                }
                return results;
            }
            else
            {
                // Without brackets the text is a ':'-separated list. For example, "0:1:2" gives
                // three values.
                string[] parts = src.Split(':');
                List<double> results = new List<double>();
                foreach (string part in parts)
                {
                    results.Add(GVars.EvalAsDouble(part));
                }
                return results;
            }
        }

        /// <summary>
        /// Returns true if the GParameter has the required parameter stored within it.
        /// </summary>
        public bool HasParameter(string paramName)
        {
            return m_Commands.ContainsKey(paramName);
        }

        /// <summary>
        /// Pretty prints the contents of this GParameter
        /// </summary>
        public override string  ToString()
        {
            Dictionary<string, string>.Enumerator command = m_Commands.GetEnumerator();
            string dbg = "";

            while (command.MoveNext() == true)
            {
                // Entries are listed in dictionary enumeration order, one "key=value" per line.
                dbg += command.Current.Key + "=" + command.Current.Value + "\n";
            }
            command.Dispose();
            return dbg;            
        }
    }
}
