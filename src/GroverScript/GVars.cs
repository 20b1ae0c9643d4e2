using System;
using System.Globalization;
using LoreSoft.MathExpressions;

namespace Seldatec.Grover.GroverScript
{
    /// <summary>
    /// Shared expression evaluator for script values. Variables persist across calls, and each
    /// evaluation substitutes screen size and a fresh random number.
    /// </summary>
    public class GVars
    {
        private static MathEvaluator eval = new MathEvaluator();
        private static int width;
        private static int height;
        private static Random rnd = new Random();

        public static void Add(string variableName, string value)
        {
            // Throws if the value is not a plain number; expressions are not accepted here. The
            // decimal point is '.' whatever the system's culture, as in expressions.
            double new_value = double.Parse(value.Trim(), CultureInfo.InvariantCulture);

            // Adding a name that already exists overwrites its value instead of failing.
            if (eval.Variables.ContainsKey(variableName) == true)
            {
                eval.Variables[variableName] = new_value;
            }
            else
            {
                eval.Variables.Add(variableName, new_value);
            }
        }

        public static float EvalAsFloat(string src)
        {
            return (float)Eval(src);
        }

        public static double EvalAsDouble(string src)
        {
            return Eval(src);
        }

        public static int EvalAsInt(string src)
        {
            // Convert.ToInt32 rounds to the nearest even integer, so 2.5 becomes 2 and 3.5 becomes
            // 4.
            return Convert.ToInt32(Eval(src));
        }

        public static double GetNextRandom()
        {
            return rnd.NextDouble();
        }

        public static void SetWidth(int w)
        {
            width = w;
        }

        public static void SetHeight(int h)
        {
            height = h;
        }

        private static double Eval(string src)
        {
            string src_dyn = src;
            // Plain text replacement, so a variable name that begins with "$width" or "$height" is
            // rewritten too. The random fraction is written with '.', which the evaluator reads.
            src_dyn = src_dyn.Replace("$width", width.ToString());
            src_dyn = src_dyn.Replace("$height", height.ToString());
            // Each evaluation draws a new random value in [0, 1).
            src_dyn = src_dyn.Replace("$random", GetNextRandom().ToString(CultureInfo.InvariantCulture));

            return eval.Evaluate(src_dyn);
        }
    }
}
