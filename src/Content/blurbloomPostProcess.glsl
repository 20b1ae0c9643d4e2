#version 420 compatibility
// fxblurbloom: blurs the image by BlurDistance (a share of the screen) into a bloom, and adds it
// to the original, each taken at its own intensity and saturation.
uniform vec4 ps_uniforms_vec4[5];
#define BlurDistance ps_uniforms_vec4[0].x
#define BloomIntensity ps_uniforms_vec4[1].x
#define OriginalIntensity ps_uniforms_vec4[2].x
#define BloomSaturation ps_uniforms_vec4[3].x
#define OriginalSaturation ps_uniforms_vec4[4].x
layout(binding = 0) uniform sampler2D ps_s0;
varying vec4 vTexCoord0;

vec4 saturate(vec4 color, float saturation)
{
    float grey = dot(color.rgb, vec3(0.3, 0.59, 0.11));
    return vec4(mix(vec3(grey), color.rgb, saturation), color.a);
}

void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 original = texture2D(ps_s0, uv);
    vec4 blur = (texture2D(ps_s0, uv + vec2(BlurDistance, BlurDistance)) + texture2D(ps_s0, uv + vec2(-BlurDistance, BlurDistance))
        + texture2D(ps_s0, uv + vec2(BlurDistance, -BlurDistance)) + texture2D(ps_s0, uv - vec2(BlurDistance, BlurDistance))) / 4.0;
    vec4 bloom = saturate(blur, BloomSaturation) * BloomIntensity;
    original = saturate(original, OriginalSaturation) * OriginalIntensity;
    // Darkens the original where the bloom is bright, so the sum does not burn out.
    gl_FragColor = vec4((original * (1.0 - clamp(bloom, 0.0, 1.0)) + bloom).rgb, original.a);
}
