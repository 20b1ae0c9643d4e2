#version 420 compatibility
// fxwiggle: waves the image, moving with fTimer. fAmpA and fAmpB are the amplitudes across and
// down (in thousandths of the screen), fAmpC and fAmpD the waves' frequencies (radians across the
// screen); style 0 waves both ways, 1 across only, 2 down only.
uniform vec4 ps_uniforms_vec4[6];
#define fTimer ps_uniforms_vec4[0].x
#define fAmpA ps_uniforms_vec4[1].x
#define fAmpB ps_uniforms_vec4[2].x
#define fAmpC ps_uniforms_vec4[3].x
#define fAmpD ps_uniforms_vec4[4].x
#define style int(ps_uniforms_vec4[5].x + 0.5)
layout(binding = 0) uniform sampler2D ps_s0;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    vec2 offset = 0.001 * vec2(fAmpA * sin(uv.y * fAmpC + fTimer), fAmpB * sin(uv.x * fAmpD + fTimer));
    if (style == 1) offset.y = 0.0;
    if (style == 2) offset.x = 0.0;
    gl_FragColor = texture2D(ps_s0, uv + offset);
}
