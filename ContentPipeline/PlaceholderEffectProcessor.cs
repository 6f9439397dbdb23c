using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace ContentPipeline
{
    /// <summary>
    /// MonoGame cannot compile .fx files here, so this builds an OpenGL MGFX effect by hand: the
    /// parameters and techniques the .fx declares, each pass one pixel shader that passes the
    /// texture its sampler reads through (SpriteBatch's vertex shader stays bound).
    /// </summary>
    [ContentProcessor(DisplayName = "Placeholder Effect")]
    public class PlaceholderEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        const string Glsl = "#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n" +
            "uniform sampler2D ps_s0;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tgl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;\n}\n";

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            var code = input.EffectCode;
            var parameters = Regex.Matches(code, @"^\s*(float|float2|float4|texture)\s+(\w+)\s*(?:\[(\d+)\])?\s*;", RegexOptions.Multiline)
                .Select(m => (m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0)).ToList();
            // The sampler needs a texture parameter; SpriteBatch binds its own texture after Apply.
            parameters.Add(("texture", "Texture", 0));
            var techniques = Regex.Matches(code, @"technique\s+(\w+)\s*\{\s*pass\s+(\w+)").Select(m => (m.Groups[1].Value, m.Groups[2].Value)).ToList();
            // A sampler register above s0 holds a texture the game binds itself (GraphicsDevice.Textures[n]).
            // EffectPass.Apply sets every effect sampler's slot to its texture parameter, so that sampler
            // takes its unit from the shader instead and the effect lists none.
            var sampler = Regex.Match(code, @"tex2D\((\w+)").Groups[1].Value;
            var register = Regex.Match(code, @"sampler\s+" + sampler + @"\s*:\s*register\(s(\d+)\)");
            int slot = register.Success ? int.Parse(register.Groups[1].Value) : 0;
            var source = slot == 0 ? Glsl : "#extension GL_ARB_shading_language_420pack : require\n" +
                Glsl.Replace("uniform sampler2D ps_s0", "layout(binding = " + slot + ") uniform sampler2D ps_s" + slot).Replace("(ps_s0", "(ps_s" + slot);

            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(0);                                   // constant buffers
            w.Write(1);                                   // shaders: one pixel shader
            w.Write(false);
            w.Write(Path.GetFileName(input.Identity.SourceFilename ?? ""));
            w.Write("PassThrough");
            var glsl = Encoding.ASCII.GetBytes(source);
            w.Write(glsl.Length);
            w.Write(glsl);
            w.Write((byte)(slot == 0 ? 1 : 0));
            if (slot == 0)
            {
                w.Write(new byte[] { 0, 0, 0, 0 });      // sampler: 2D, texture slot 0, sampler slot 0, no state
                w.Write("ps_s0");
                w.Write((byte)(parameters.Count - 1));
            }
            w.Write((byte)0);                             // constant buffers used
            w.Write((byte)0);                             // vertex attributes
            w.Write(parameters.Count);
            foreach (var (type, name, count) in parameters)
                WriteParameter(w, type, name, count);
            w.Write(techniques.Count);
            foreach (var (technique, pass) in techniques)
            {
                w.Write(technique);
                w.Write(0);
                w.Write(1);
                w.Write(pass);
                w.Write(0);
                w.Write(-1);                              // vertex shader: none
                w.Write(0);                               // pixel shader 0
                w.Write(new byte[3]);                     // no blend, depth or rasterizer state
            }
            var bytes = body.ToArray();

            var file = new MemoryStream();
            var f = new BinaryWriter(file);
            f.Write(Encoding.ASCII.GetBytes("MGFX"));
            f.Write((byte)11);
            f.Write((byte)0);                             // OpenGL profile
            f.Write(bytes.Aggregate(17, (h, b) => h * 31 + b)); // effect key: effects are cached by it
            f.Write(bytes);
            f.Write(Encoding.ASCII.GetBytes("MGFX"));
            return new CompiledEffectContent(file.ToArray());
        }

        // Class, type, name, semantic, annotations, rows, columns, elements, struct members, then
        // the initial value of a float parameter that has no elements.
        static void WriteParameter(BinaryWriter w, string type, string name, int elements)
        {
            int columns = type == "texture" ? 0 : type == "float" ? 1 : type[5] - '0';
            w.Write((byte)(type == "texture" ? 3 : type == "float" ? 0 : 1));
            w.Write((byte)(type == "texture" ? 7 : 3));
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write((byte)(columns > 0 ? 1 : 0));
            w.Write((byte)columns);
            w.Write(elements);
            for (int i = 0; i < elements; i++)
                WriteParameter(w, type, "", 0);
            w.Write(0);
            for (int i = elements == 0 ? columns : 0; i > 0; i--)
                w.Write(0f);
        }
    }
}
