#version 420 compatibility
// fxshader (fx=transitionPostProcess): shows slot 2 (this scene) where the mask on slot 1 is
// below fFadeAmount, and the texture drawn (the scene before) elsewhere.
uniform vec4 ps_uniforms_vec4[1];
#define fFadeAmount ps_uniforms_vec4[0].x
layout(binding = 0) uniform sampler2D ps_s0;
layout(binding = 1) uniform sampler2D ps_s1;
layout(binding = 2) uniform sampler2D ps_s2;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    gl_FragColor = (texture2D(ps_s1, uv).r < fFadeAmount) ? texture2D(ps_s2, uv) : texture2D(ps_s0, uv);
}
