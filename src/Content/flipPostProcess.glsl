#version 420 compatibility
// fxflip: cuts the image into bands that slide sideways and back, moving with fTimer. fAmpA sets
// how many bands, fAmpB how fast they slide, fAmpC how far apart neighbours are in the wave, fAmpD
// how far they slide (in thousandths of the screen).
uniform vec4 ps_uniforms_vec4[5];
#define fTimer ps_uniforms_vec4[0].x
#define fAmpA ps_uniforms_vec4[1].x
#define fAmpB ps_uniforms_vec4[2].x
#define fAmpC ps_uniforms_vec4[3].x
#define fAmpD ps_uniforms_vec4[4].x
layout(binding = 0) uniform sampler2D ps_s0;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    float band = floor(uv.y * fAmpA);
    uv.x += 0.001 * fAmpD * sin(band * fAmpC + fTimer * fAmpB);
    gl_FragColor = texture2D(ps_s0, uv);
}
