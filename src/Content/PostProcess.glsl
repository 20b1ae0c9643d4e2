#version 420 compatibility
// fxcrossfade: mixes the texture drawn (the scene before) into ColorMap2 (this scene) by
// fFadeAmount.
uniform vec4 ps_uniforms_vec4[1];
#define fFadeAmount ps_uniforms_vec4[0].x
layout(binding = 0) uniform sampler2D ps_s0;
uniform sampler2D ColorMap2;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    gl_FragColor = mix(texture2D(ps_s0, uv), texture2D(ColorMap2, uv), fFadeAmount);
}
