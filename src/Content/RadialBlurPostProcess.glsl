#version 420 compatibility
// fxradialblur: fades from the texture drawn (the scene before) to slot 1 (this scene) through a
// blur out from the middle of the screen, strongest halfway.
uniform vec4 ps_uniforms_vec4[1];
#define fFadeAmount ps_uniforms_vec4[0].x
layout(binding = 0) uniform sampler2D ps_s0;
layout(binding = 1) uniform sampler2D ps_s1;
varying vec4 vTexCoord0;

vec4 radial(sampler2D image, vec2 uv, float strength)
{
    vec2 outward = uv - vec2(0.5, 0.5);
    vec4 sum = vec4(0.0);
    for (int i = 0; i < 12; i++)
    {
        sum += texture2D(image, uv - outward * strength * float(i) / 12.0);
    }
    return sum / 12.0;
}

void main()
{
    vec2 uv = vTexCoord0.xy;
    float strength = 0.3 * sin(3.14159265 * fFadeAmount);
    gl_FragColor = mix(radial(ps_s0, uv, strength), radial(ps_s1, uv, strength), fFadeAmount);
}
