/*
 * Sprays particles out from one point. Each particle is its own ImageSprite in Sprites; it moves
 * outward, slows, grows and fades, and is removed when its random lifetime ends. Setup reads the
 * parameters, loads the texture and clears the particle list. Start adds particles until
 * numberOfParticles are alive, and Update moves each live particle and retires the expired ones.
 * The list and Sprites are kept in step because each ParticleData carries the sprite and id it was
 * registered under, and Update removes both together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Seldatec.Grover.Sprites;
using Microsoft.Xna.Framework.Media;


namespace Seldatec.Grover.Effects
{
    public class fxParticleEmitter : EffectBase
    {
        string id;
        Color tint;

        /// <summary>
        /// Per-particle state. Because it is a struct, Update copies it out of the list and must
        /// write the changed copy back.
        /// </summary>
        public struct ParticleData
        {
            /// <summary>
            /// clock.TimeElapsed at spawn. A particle's age is measured from this.
            /// </summary>
            public float birthTime;
            public float maxAge;
            public Vector2 orginalPosition;
            /// <summary>
            /// Set to minus direction, so the velocity falls from direction at age 0 to zero at the
            /// end of the particle's life.
            /// </summary>
            public Vector2 accelaration;
            public Vector2 direction;
            public Vector2 position;
            public float scaling;
            public Color modColor;
            public ImageSprite targetSprite;
            public string spriteId;
        }
        List<ParticleData> particles;
        Vector2 location;
        Texture2D texture;

        int numberOfParticles;
        /// <summary>
        /// Read from "density". It is the upper bound on each particle's launch length before the
        /// doubling in Start.
        /// </summary>
        float particleDistance;
        float particleMaxAge;
        float rotationAmount;
        /// <summary>
        /// The number in the next particle's sprite id, so no two live particles share an id.
        /// </summary>
        int nextSpriteId;
        /// <summary>
        /// A fixed seed makes each run produce the same sequence of lifetimes, lengths and angles.
        /// </summary>
        System.Random randomizer = new System.Random(65463);

        public override string Name
        {
            get { return "particle"; }
        }

        public override void Setup()
        {

            tint = Color.White;
            if (GSParams.HasParameter("color"))
            {
                tint = GSParams.GetValueAsColor("color");
            }

            id = GSParams.GetValue("id");

            location = GSParams.GetValueAsVector2("pos");

            // Dashes in the file name become underscores before the content load. For example,
            // spark-1 loads spark_1.
            texture = Content.Load<Texture2D>(GSParams.GetValue("filename").Replace("-","_"));

            numberOfParticles = GSParams.GetValueAsInt("count");
            particleDistance = GSParams.GetValueAsFloat("density");
            // Script age is multiplied by TimelineMultiplier to match clock.TimeElapsed units. Each
            // particle later gets a random fraction of this value.
            particleMaxAge = GSParams.GetValueAsFloat("age") * TimeLine.TimelineMultiplier;
            if (GSParams.HasParameter("rotation"))
            {
                rotationAmount = GSParams.GetValueAsFloat("rotation");
            }

            particles = new List<ParticleData>();
            // Resetting the counter makes a later Setup reuse ids from 0. Sprites left under those
            // ids are then updated in Start rather than added again.
            nextSpriteId = 0;
        }

        public override void Start(EffectClock clock)
        {
            int count = particles.Count;
            // The loop starts from the live count, so Start only tops the list up. For example,
            // asking for 40 with 15 alive adds 25.
            for (int i = count; i < numberOfParticles; i++)
            {
                
                ParticleData particle = new ParticleData();

                particle.orginalPosition = location;
                particle.position = particle.orginalPosition;
                particle.birthTime = clock.TimeElapsed;
                // The lifetime is a random fraction, from 0 up to but not including 1, of the
                // scripted age.
                particle.maxAge = particleMaxAge * (float)randomizer.NextDouble();
                particle.scaling = 0.25f;
                particle.modColor = tint;
                // The launch vector has a random length below density and is turned by a random
                // whole degree from 0 to 359 about the Z axis.
                float radius = (float)randomizer.NextDouble() * particleDistance;

                Vector2 velocity = new Vector2(radius, 0);
                float rotation = MathHelper.ToRadians((float)randomizer.Next(360));
                velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(rotation));
                particle.direction = velocity * 2;
                particle.accelaration = -particle.direction;

                ImageSprite thisSprite;
                // Post-increment keeps ids unique across repeated Start calls. For example, id
                // sparks gives sparks__0, then sparks__1.
                string spriteId = GetSpriteId(nextSpriteId++);

                if (Sprites.Contains(spriteId))
                {
                    // A sprite left under this id is reset to the emitter's position, texture and
                    // tint instead of being added again.
                    thisSprite = (Sprites[spriteId] as ImageSprite);
                    thisSprite.Location = location;
                    thisSprite.Texture = texture;
                    thisSprite.Tint = tint;
                }
                else
                {
                    thisSprite = new ImageSprite(texture, location);
                    Sprites.Add(spriteId, thisSprite);
                }

                thisSprite.Visible = true;

                particle.targetSprite = thisSprite;
                particle.spriteId = spriteId;
                particles.Add(particle);
            }
        }

        public override void Restart(EffectClock clock)
        {
            
        }

        public override void Update(EffectClock clock)
        {
            // Runs backwards so that RemoveAt does not shift entries still to be visited.
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                ParticleData particle = particles[i];
                float timeSpent = clock.TimeElapsed - particle.birthTime;
                if (timeSpent > particle.maxAge)
                {
                    particle.targetSprite.Visible = false;   
                    // The sprite is hidden and removed from Sprites together with its list entry,
                    // so neither outlives the other.
                    Sprites.Remove(particle.spriteId);
                    particles.RemoveAt(i);
                    continue;
                }
                float relativeAge = timeSpent / particle.maxAge;
                // Position is p = 0.5*a*t² + v*t + p0, where t is the relative age. Since a = -v,
                // the particle ends at p0 + 0.5*v. For example, with v = (10,0), t = 0.5 gives an
                // x offset of 3.75 and t = 1 gives 5.
                particle.position = 0.5f * particle.accelaration * relativeAge * relativeAge + particle.direction * relativeAge + particle.orginalPosition;

                Vector4 color = tint.ToVector4();
                float c = 1 - relativeAge;
                // Each colour channel drops by the relative age and alpha is 1 minus the age.
                // White at age 0.25 gives (0.75, 0.75, 0.75, 0.75).
                particle.modColor = new Color(new Vector4(color.X - relativeAge, color.Y - relativeAge, color.Z - relativeAge, c));

                Vector2 rangeFromOrginal = particle.position - particle.orginalPosition;
                float rangeLength = rangeFromOrginal.Length();

                // Scale is 0.25 at the origin, the same as the spawn value, and reaches 1.0 at a
                // distance of 150.
                particle.scaling = (50 + rangeLength) / 200;

                particle.targetSprite.Texture = texture;
                particle.targetSprite.Location = particle.position;
                particle.targetSprite.Tint = particle.modColor;
                particle.targetSprite.Scale = new Vector2(particle.scaling, particle.scaling);
                // The spin adds up on each Update call, so its rate depends on how often Update
                // runs.
                particle.targetSprite.Rotation += rotationAmount;

                // Writes the changed struct copy back, or the new position would be lost.
                particles[i] = particle;
            }
        }

        public override void Draw(EffectClock clock)
        {
        }

        public override void PostProcess(EffectClock clock)
        {
        }

        public override void Finish()
        {
        }

        public override void Dispose()
        {
        }

        private string GetSpriteId(int particleIndex)
        {
            // Particle 3 of an emitter with id sparks gets sparks__3.
            return this.id + "__" + particleIndex.ToString();

        }

    }
}
