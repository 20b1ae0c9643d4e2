// Stand-in for MonoGame's effect compiler (mgfxc), which needs Wine and a Windows .NET on Linux
// and so can build no .fx on these machines. An MSBuild task that Grover.csproj runs during the
// build; it is not compiled into Grover. From each GLSL pixel shader it writes a MonoGame effect
// .xnb (MGFX version 10, OpenGL) into the content output, beside what the content builder makes.
//
// The shader names its parameters in its own text:
//   #define NAME ps_uniforms_vec4[i].x         a float parameter, scalar i
//   #define NAME int(ps_uniforms_vec4[i].x)    an int parameter (SetValue(int))
//   uniform sampler2D NAME;                    a texture parameter, on the first free texture slot
//   layout(binding = n) uniform sampler2D s;   no parameter: reads the texture set on slot n
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Build.Framework;

public class BuildEffects : Microsoft.Build.Utilities.Task
{
    [Required]
    public ITaskItem[] Sources { get; set; }

    [Required]
    public string OutputDir { get; set; }

    public override bool Execute()
    {
        foreach (ITaskItem source in Sources)
        {
            string glsl = File.ReadAllText(source.ItemSpec);
            string output = Path.Combine(OutputDir, Path.GetFileNameWithoutExtension(source.ItemSpec) + ".xnb");
            File.WriteAllBytes(output, Xnb(Mgfx(glsl)));
            Log.LogMessage(MessageImportance.Normal, "Effect " + output);
        }
        return true;
    }

    static byte[] Mgfx(string glsl)
    {
        var scalars = Regex.Matches(glsl, @"#define\s+(\w+)\s+(int\()?ps_uniforms_vec4\[(\d+)\]")
            .Cast<Match>().OrderBy(m => int.Parse(m.Groups[3].Value)).ToList();
        var textures = Regex.Matches(glsl, @"(?m)^\s*uniform\s+sampler2D\s+(\w+)\s*;").Cast<Match>().ToList();
        var bound = Regex.Matches(glsl, @"layout\s*\(\s*binding\s*=\s*(\d+)\s*\)").Cast<Match>()
            .Select(m => int.Parse(m.Groups[1].Value)).ToList();

        var mgfx = new MemoryStream();
        var w = new BinaryWriter(mgfx);
        w.Write(0x5846474D);
        w.Write((byte)10);
        w.Write((byte)0);
        // GraphicsDevice caches effects by this key, so it must differ per shader.
        w.Write(glsl.Aggregate(unchecked((int)2166136261), (hash, c) => unchecked((hash ^ c) * 16777619)));

        // One constant buffer holds every scalar, one vec4 each.
        w.Write(scalars.Count > 0 ? 1 : 0);
        if (scalars.Count > 0)
        {
            w.Write("ps_uniforms_vec4");
            w.Write((short)(16 * scalars.Count));
            w.Write(scalars.Count);
            for (int i = 0; i < scalars.Count; i++)
            {
                w.Write(i);
                w.Write((ushort)(16 * i));
            }
        }

        // The pixel shader, its texture parameters' samplers, its constant buffer.
        w.Write(1);
        w.Write(false);
        byte[] text = Encoding.ASCII.GetBytes(glsl);
        w.Write(text.Length);
        w.Write(text);
        w.Write((byte)textures.Count);
        for (int i = 0; i < textures.Count; i++)
        {
            int slot = Enumerable.Range(0, 16).Where(s => !bound.Contains(s)).ElementAt(i);
            w.Write((byte)0);
            w.Write((byte)slot);
            w.Write((byte)slot);
            w.Write(false);
            w.Write(textures[i].Groups[1].Value);
            w.Write((byte)(scalars.Count + i));
        }
        w.Write((byte)(scalars.Count > 0 ? 1 : 0));
        if (scalars.Count > 0) w.Write((byte)0);
        w.Write((byte)0);

        // Parameters: the scalars in order, then the textures.
        w.Write(scalars.Count + textures.Count);
        foreach (Match scalar in scalars)
        {
            WriteParameter(w, 0, (byte)(scalar.Groups[2].Success ? 2 : 3), scalar.Groups[1].Value, 1);
            w.Write(0f);
        }
        foreach (Match texture in textures)
        {
            WriteParameter(w, 3, 7, texture.Groups[1].Value, 0);
        }

        // One technique of one pass: no vertex shader of its own (SpriteBatch's stays bound),
        // no blend, depth or rasterizer state.
        w.Write(1);
        w.Write("Technique1");
        w.Write(0);
        w.Write(1);
        w.Write("Pass1");
        w.Write(0);
        w.Write(-1);
        w.Write(0);
        w.Write(false);
        w.Write(false);
        w.Write(false);
        w.Write(0x5846474D);
        return mgfx.ToArray();
    }

    /// <summary>
    /// A parameter's class (0 scalar, 3 object), type (2 int, 3 float, 7 texture), name, no
    /// semantic or annotations, size rows by columns, no elements or members.
    /// </summary>
    static void WriteParameter(BinaryWriter w, byte parameterClass, byte type, string name, byte size)
    {
        w.Write(parameterClass);
        w.Write(type);
        w.Write(name);
        w.Write("");
        w.Write(0);
        w.Write(size);
        w.Write(size);
        w.Write(0);
        w.Write(0);
    }

    static byte[] Xnb(byte[] mgfx)
    {
        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        w.Write((byte)1);
        w.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework");
        w.Write(0);
        w.Write((byte)0);
        w.Write((byte)1);
        w.Write(mgfx.Length);
        w.Write(mgfx);

        var xnb = new MemoryStream();
        var x = new BinaryWriter(xnb);
        x.Write(Encoding.ASCII.GetBytes("XNBd"));
        x.Write((byte)5);
        x.Write((byte)0);
        x.Write((int)body.Length + 10);
        x.Write(body.ToArray());
        return xnb.ToArray();
    }
}
