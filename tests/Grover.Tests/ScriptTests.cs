/*
 * Checks GScript's parsing of a whole script, its error messages and the typed getters on an
 * effect node, along with the GVars expression evaluator. Node wraps parameters under "effect x"
 * in a script that sets a 640 by 400 screen and a variable R of 200, so values can use $width,
 * $height and R. GVars is used through static calls: a script's setvar and a test's Add are both
 * read back through it. The culture test changes CurrentCulture and restores it in finally.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Seldatec.Grover.GroverScript;
using Xunit;

namespace Grover.Tests
{
    public class ScriptTests
    {
        [Fact]
        public void ParsesEveryStatement()
        {
            // Keywords match regardless of case (TITLE), a label follows the scene duration, and
            // comment lines attach to the scene or effect above them.
            var script = new GScript(@"
# a comment
TITLE My demo title
screen 320 200
fullscreen true
debug true
verbose false
setvar Speed 4
scene 3 !start
comment first scene
effect sprite
comment the sprite
id=a
text=a = b c
scene 2
overlap 1
goto !start
");
            Assert.Equal("My demo title", script.ScreenTitle);
            Assert.Equal(320, script.ScreenWidth);
            Assert.Equal(200, script.ScreenHeight);
            Assert.True(script.Fullscreen);
            Assert.True(script.DebugEnable);
            Assert.False(script.DebugVerbose);
            Assert.Equal(2, script.Scenes.Count);

            GScene first = script.Scenes[0];
            Assert.Equal(3, first.Duration);
            Assert.Equal("!start", first.Label);
            Assert.Equal("first scene", first.RuntimeDebugComment);
            GEffectNode sprite = Assert.Single(first.Effects);
            Assert.Equal("sprite", sprite.Name);
            Assert.Equal("the sprite", sprite.RuntimeDebugComment);
            Assert.Equal("a", sprite.GetValue("id"));
            // Only the first '=' splits name from value, so the value keeps its spaces and a later
            // '='.
            Assert.Equal("a = b c", sprite.GetValue("text"));

            GScene second = script.Scenes[1];
            Assert.Equal(1, second.Overlap);
            Assert.Equal("!start", second.GotoLabel);
            // A scene with no comment line gives an empty string, not null.
            Assert.Equal("", second.RuntimeDebugComment);
            // setvar Speed is read back as speed, so variable names ignore case.
            Assert.Equal(4, GVars.EvalAsInt("speed"));
        }

        [Fact]
        public void DefaultScreenIs800By480()
        {
            var script = new GScript("scene 1");
            Assert.Equal(800, script.ScreenWidth);
            Assert.Equal(480, script.ScreenHeight);
        }

        [Theory]
        [InlineData("scene 1\nbogus line", 2)]
        [InlineData("scene 1.5", 1)]
        [InlineData("effect sprite", 1)]
        [InlineData("scene 1\nid=a", 2)]
        [InlineData("overlap 1", 1)]
        [InlineData("debug maybe", 1)]
        public void BadLineNamesItsNumberAndText(string text, int line)
        {
            var error = Assert.Throws<ApplicationException>(() => new GScript(text));
            Assert.Contains("line " + line + ": " + text.Split('\n')[line - 1], error.Message);
        }

        [Fact]
        public void ToColorReadsSixOrEightDigits()
        {
            // Six digits give an opaque colour with alpha 255, and eight put alpha last, so
            // #01020304 is (1,2,3,4). A four-digit form, a non-hex digit and a missing '#' all
            // throw.
            Assert.Equal(new Color(255, 128, 0, 255), "#ff8000".ToColor());
            Assert.Equal(new Color(1, 2, 3, 4), "#01020304".ToColor());
            Assert.ThrowsAny<Exception>(() => "#ff80".ToColor());
            Assert.ThrowsAny<Exception>(() => "#gg8000".ToColor());
            Assert.ThrowsAny<Exception>(() => "ff8000".ToColor());
        }

        static GEffectNode Node(string parameters)
        {
            return new GScript("screen 640 400\nsetvar R 200\nscene 1\neffect x\n" + parameters).Scenes[0].Effects[0];
        }

        [Fact]
        public void GettersReadParsedValues()
        {
            // Colours come as hex, as an RGB triple that can use variables (R is 200) or as an
            // RGBA quad. $width/2 gives 640 / 2 = 320, and $height-1 gives 399. Two numbers make a
            // rectangle at (0,0), yes reads as true, and Centre matches regardless of case.
            GEffectNode node = Node("hex=#FF0000\nrgb=(R,10,20)\nrgba=(1,2,3,4)\nv=($width/2, $height-1)\nr=(1,2,3,4)\nsize=(5,6)\non=yes\nmid=Centre");
            Assert.Equal(new Color(255, 0, 0), node.GetValueAsColor("hex"));
            Assert.Equal(new Color(200, 10, 20), node.GetValueAsColor("rgb"));
            Assert.Equal(new Color(1, 2, 3, 4), node.GetValueAsColor("rgba"));
            Assert.Equal(new Vector2(320, 399), node.GetValueAsVector2("v"));
            Assert.Equal(new Rectangle(1, 2, 3, 4), node.GetValueAsRectangle("r"));
            Assert.Equal(new Rectangle(0, 0, 5, 6), node.GetValueAsRectangle("size"));
            Assert.True(node.GetValueAsBoolean("on"));
            Assert.True(node.GetValueAsCentre("mid"));
        }

        [Fact]
        public void DatasetsLoopStepAndList()
        {
            // Each dataset pairs an X list with a Y list. [i=0->4;i*10] runs i from 0 to 4
            // inclusive, giving 0 to 40, and [i=0->4;5] gives five 5s. step 2 gives i = 0, 2, 4,
            // paired with j + R = 201, 202, 203. The colon list 1:2:3 pairs with -1, -2, -3.
            GEffectNode node = Node("loop=([i=0->4;i*10],[i=0->4;5])\nstep=([i=0->4;step 2;i],[j=1->3;j+R])\nlist=(1:2:3,[i=1->3;-i])");
            Assert.Equal(new[] { new Vector2(0, 5), new Vector2(10, 5), new Vector2(20, 5), new Vector2(30, 5), new Vector2(40, 5) },
                node.GetDatasetAsVector2("loop"));
            Assert.Equal(new[] { new Vector2(0, 201), new Vector2(2, 202), new Vector2(4, 203) }, node.GetDatasetAsVector2("step"));
            Assert.Equal(new[] { new Vector2(1, -1), new Vector2(2, -2), new Vector2(3, -3) }, node.GetDatasetAsVector2("list"));
        }

        [Fact]
        public void GetterSyntaxErrorsThrow()
        {
            // The bad forms are a colour name, three numbers for a vector or rectangle, X and Y
            // lists of 3 and 4 values, and an unknown boolean word, which throws
            // ArgumentOutOfRangeException instead. A missing key throws too.
            GEffectNode node = Node("c=red\nv=(1,2,3)\nr=(1,2,3)\nd=([i=0->2;i],[i=0->3;i])\nb=perhaps");
            Assert.Throws<ApplicationException>(() => node.GetValueAsColor("c"));
            Assert.Throws<ApplicationException>(() => node.GetValueAsVector2("v"));
            Assert.Throws<ApplicationException>(() => node.GetValueAsRectangle("r"));
            Assert.Throws<ApplicationException>(() => node.GetDatasetAsVector2("d"));
            Assert.Throws<ArgumentOutOfRangeException>(() => node.GetValueAsBoolean("b"));
            Assert.Throws<ApplicationException>(() => node.GetValue("missing"));
        }

        [Fact]
        public void ExpressionsFollowPrecedenceBracketsAndVariables()
        {
            GVars.Add("Ten", "10");
            // 10 - 4 - 5 = 1 groups from the left, and -2^2 = -4 means ^ binds tighter than unary
            // minus. 2^3^2 = 2^9 = 512 groups from the right. Ten, added above, also reads as ten
            // and TEN.
            Assert.Equal(14, GVars.EvalAsDouble("2 + 3 * 4"));
            Assert.Equal(20, GVars.EvalAsDouble("(2 + 3) * 4"));
            Assert.Equal(1, GVars.EvalAsDouble("10 - 4 - 5"));
            Assert.Equal(-4, GVars.EvalAsDouble("-2^2"));
            Assert.Equal(512, GVars.EvalAsDouble("2^3^2"));
            Assert.Equal(2, GVars.EvalAsDouble("ten % 4"));
            Assert.Equal(3, GVars.EvalAsDouble("sqrt(TEN - 1)"));
            Assert.Equal(1, GVars.EvalAsDouble("abs(cos(0)) * -(-1)"));
            // $random gives a value from 0 to 1. Unknown names, unknown functions, an unclosed
            // bracket and two operators in a row all throw.
            Assert.InRange(GVars.EvalAsDouble("$random"), 0, 1);
            Assert.ThrowsAny<Exception>(() => GVars.EvalAsDouble("nosuchname + 1"));
            Assert.ThrowsAny<Exception>(() => GVars.EvalAsDouble("nosuchfunction(1)"));
            Assert.ThrowsAny<Exception>(() => GVars.EvalAsDouble("(1 + 2"));
            Assert.ThrowsAny<Exception>(() => GVars.EvalAsDouble("1 +* 2"));
        }

        [Fact]
        public void NumbersReadAPointUnderACommaCulture()
        {
            // CurrentCulture is saved and restored in finally, so code later on this thread keeps
            // its culture even when an assertion fails.
            CultureInfo saved = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // This culture writes decimals with ',' and groups with '.', yet "0.5" must still read
            // as one half.
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                GVars.Add("Half", "0.5");
                Assert.Equal(0.5, GVars.EvalAsDouble("half"));
                Assert.InRange(GVars.EvalAsDouble("$random"), 0, 1);
                // step 0.5 from 0 to 1 gives X values 0, 0.5 and 1, and i*2 gives Y values 0, 1
                // and 2.
                Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0.5f, 1), new Vector2(1, 2) },
                    Node("d=([i=0->1;step 0.5;i],[i=0->1;step 0.5;i*2])").GetDatasetAsVector2("d"));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
