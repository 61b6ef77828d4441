/*
 * Simulates a fixed-size pool of particles on the CPU and draws the live ones as textured quads in
 * one user-primitive call. Particle objects sit in two singly linked lists threaded through their
 * next field: a free list and a used list. Update takes particles from the free list to emit them,
 * then moves, fades and optionally bounces every used particle and writes six vertices for each
 * visible one. It then returns expired particles to the free list. Draw only sends what the last
 * Update wrote, so Update must run before each Draw, and UpdateViewPosition supplies the depth
 * that CompareTo sorts by.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{

    public class LANVANIAParticleSystem : IComparable, IDisposable
    {
        /// <summary>
        /// Static, so every particle system instance draws from this one random sequence.
        /// </summary>
        static Random random = new Random();
        /// <summary>
        /// Scratch colour reused inside the simulate loop, holding one particle's interpolated
        /// colour until it is written into that particle's six vertices.
        /// </summary>
        private Vector4 PColor;
        /// <summary>
        /// Gates emission only; particles already alive keep moving and drawing while it is false.
        /// It starts false, so nothing is emitted until Start is called or the field is set.
        /// </summary>
        public bool CanGenerateParticles;
        #region Particle

        private Effect effect;
        private Texture texture;
        public Matrix WorldMatrix = Matrix.Identity;
        /// <summary>
        /// Seconds between emissions; Update emits one particle each time countdown falls to zero
        /// or below.
        /// </summary>
        public float EmissionFrequency = 0.05f;
        public float MinParticleAge = 5.0f;
        public float MaxParticleAge = 5.0f;
        public float MinParticleWidthSize = 1.0f;
        public float MaxParticleWidthSize = 2.0f;
        public float MinParticleHeightSize = 1.0f;
        public float MaxParticleHeightSize = 2.0f;
        public float ParticleSpeed = 20.0f;
        /// <summary>
        /// Each second a particle's velocity changes by Gravity times its mass.
        /// </summary>
        public Vector3 Gravity = new Vector3(0.0f, 0.0f, -9.8f);
        /// <summary>
        /// GenerateRay supplies each new particle's start position and direction in local space,
        /// before WorldMatrix is applied.
        /// </summary>
        public IParticleEmitter Emitter = new StandardParticleEmitter();
        /// <summary>
        /// Scales gravity in Update, so with the defaults a particle gains 3 × -9.8 = -29.4 units/s
        /// of Z velocity per second.
        /// </summary>
        public float ParticleMass = 3.0f;
        /// <summary>
        /// Shared by all three move-towards axes; it scales life in those lerps, so 2 makes a
        /// particle reach its target at half its life.
        /// </summary>
        float MoveMultiplier = 1.0f;
        Vector4 StartColor = Color.White.ToVector4();
        Vector4 EndColor = Color.White.ToVector4();
        Vector4 StartColor2 = Color.White.ToVector4();
        Vector4 EndColor2 = Color.White.ToVector4();
        /// <summary>
        /// Scales both the reflected overshoot and the reflected velocity after a collision, so 0.4
        /// keeps 40% of the speed per bounce.
        /// </summary>
        public float ParticleBounce = 0.4f;
        public float MinParticleSpeed = 20.0f;
        public float MaxParticleSpeed = 20.0f;
        /// <summary>
        /// When true, the width is overwritten by the height, so the width range is ignored.
        /// </summary>
        public bool KeepSizeSquare = true;
        /// <summary>
        /// Filled by Reflector.CollideParticle together with collideT: the surface normal, and the
        /// fraction of the frame's step at which the hit happened.
        /// </summary>
        Vector3 collideNormal = Vector3.Zero;
        /// <summary>
        /// Cursors for the removal pass at the end of Update.
        /// </summary>
        private Particle CheckParticle;
        private Particle LastCheckedParticle;
        private Particle nextUsedParticle;
        private Particle newUnusedParticle;
        private float collideT;
        private Vector3 particleWorldVelocity;
        private Particle newParticle;
        private Vector2 v2;
        /// <summary>
        /// Texture rectangle for the particle being written; reset to the full 0..1 range per
        /// particle and narrowed when UseRandomQuad is on.
        /// </summary>
        float TextureMinX;
        float TextureMaxX = 1;
        float TextureMinY;
        float TextureMaxY = 1;
        /// <summary>
        /// This system's own clock in seconds, advanced at the end of each Update; creation and
        /// expire times are measured on it, and Reset sets it back to zero.
        /// </summary>
        private float elapsedTime;
        private int maxParticles;
        /// <summary>
        /// Time left until the next emission. It can go negative within one Update, which is how a
        /// long frame emits several particles.
        /// </summary>
        private float countdown;
        /// <summary>
        /// Owns every Particle for the life of the system; the two lists only relink these, so no
        /// particle is allocated after construction.
        /// </summary>
        private Particle[] particles;
        /// <summary>
        /// Head of the live list, newest particle first.
        /// </summary>
        private Particle usedParticles;
        /// <summary>
        /// Head of the free list; null means the pool is exhausted and emission stops for that
        /// frame.
        /// </summary>
        private Particle unusedParticles;
        private VertexBuffer vertexBuffer;
        private VertexDeclaration vertexDeclaration;
        /// <summary>
        /// Six vertices per particle (two triangles), refilled from index zero on every Update.
        /// </summary>
        private BillboardVertex[] BillboardVertices;
        private bool disposed;

        /// <summary>
        /// Units per second subtracted from both the width and the height of every live particle.
        /// </summary>
        public float SizeChange;

        /// <summary>
        /// With StopAtTotal set, emission turns itself off once TotalParticlesMade reaches this.
        /// The count is cleared only by SetTotalToMake.
        /// </summary>
        public int TotalParticlesToMake;
        public int TotalParticlesMade;
        public bool StopAtTotal;
        bool KillWhenAlphaZero;
        /// <summary>
        /// When true, each new particle flies straight out from the emitter origin
        /// (WorldMatrix.Translation) through its spawn point, overriding both the emitter direction
        /// and any custom velocity.
        /// </summary>
        public bool AutoDirection = false;
        public bool RandomFlipX;
        public bool RandomFlipY;
        /// <summary>
        /// For each axis that is set, that coordinate is driven by life from the spawn point to the
        /// target, replacing the physics result on that axis.
        /// </summary>
        bool MoveXTowards;
        bool MoveYTowards;
        bool MoveZTowards;
        float TargetX;
        float TargetY;
        float TargetZ;
        /// <summary>
        /// Random2Color swaps in the whole second colour pair with even odds. RandomBetween2Color
        /// instead blends each channel at random between the pairs and takes priority.
        /// </summary>
        public bool Random2Color;
        public bool RandomBetween2Color;

        /// <summary>
        /// A custom velocity is used as given, without the WorldMatrix rotation, and is still
        /// multiplied by the particle speed.
        /// </summary>
        public bool UseCustomVelocity = false;
        public Vector3 CustomVelocityMin = Vector3.Zero;
        public Vector3 CustomVelocityMax = Vector3.Zero;

        /// <summary>
        /// Chooses one of four texture quadrants per particle, so one 2×2 sheet can give varied
        /// sprites.
        /// </summary>
        public bool UseRandomQuad = false;

        #endregion
        /// <summary>
        /// View-space Z of the emitter origin, set by UpdateViewPosition and compared in CompareTo.
        /// </summary>
        private float viewZ;
        /// <summary>
        /// Counts vertices, not particles, written in the last Update: six per drawn particle.
        /// </summary>
        int renderParticleCount;

        internal int Number;

        public IParticleReflector Reflector = null;

        /// <summary>
        /// Builds the whole pool up front and chains particles[0]→particles[1]→… into the free
        /// list; the last next stays null by default.
        /// </summary>
        public LANVANIAParticleSystem(GraphicsDevice device, int maxParticles, Effect effect, Texture texture)
        {
            this.maxParticles = maxParticles;

            this.effect = effect;
            this.texture = texture;

            countdown = EmissionFrequency;

            particles = new Particle[this.maxParticles];
            for (int i = 0; i < maxParticles; i++)
            {
                particles[i] = new Particle();
                if (i > 0)
                {
                    particles[i - 1].next = particles[i];
                }
            }

            // Indexing particles[0] throws when the pool size is zero, so maxParticles must be at
            // least 1.
            unusedParticles = particles[0];
            usedParticles = null;

            vertexDeclaration = new VertexDeclaration(BillboardVertex.Elements);
            // Six slots per particle means even a completely full pool fits in one frame's vertex
            // array.
            BillboardVertices = new BillboardVertex[maxParticles * 6];
        }

        /// <summary>
        /// Passes false so that graphics objects, which may already have been finalized, are not
        /// touched.
        /// </summary>
        ~LANVANIAParticleSystem()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Graphics objects are released only on an explicit Dispose; the disposed flag turns
        /// repeat calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (vertexBuffer != null)
                    {
                        vertexBuffer.Dispose();
                        vertexBuffer = null;
                    }

                    if (vertexDeclaration != null)
                    {
                        vertexDeclaration.Dispose();
                        vertexDeclaration = null;
                    }
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Sorts systems by view depth, with the smaller viewZ first; equal depths return 1, never
        /// 0. In XNA's right-handed view space, points in front of the camera have negative Z, so
        /// ascending order puts farther systems first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentException("Can't compare ParticleSystem to null");
            }

            LANVANIAParticleSystem other = obj as LANVANIAParticleSystem;
            if (other == null)
            {
                throw new ArgumentException("Tried to compare a ParticleSystem with a " + obj.GetType().Name);
            }

            // For alpha render purpose
            if (this.viewZ < other.viewZ)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Relinks the entire pool into the free list in array order, dropping every live particle
        /// at once. CanGenerateParticles and TotalParticlesMade are left unchanged.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < maxParticles; i++)
            {
                if (i > 0)
                {
                    particles[i - 1].next = particles[i];
                }
            }

            // Needed because while particles were in use they were relinked in arbitrary order, so
            // the last one may still point into the chain.
            particles[maxParticles - 1].next = null;

            unusedParticles = particles[0];
            usedParticles = null;
            elapsedTime = 0;
            countdown = EmissionFrequency;
        }

        /// <summary>
        /// Clears live particles immediately instead of letting them fade out.
        /// </summary>
        public void Stop()
        {
            Reset();
            CanGenerateParticles = false;
        }

        /// <summary>
        /// Does not clear the StopAtTotal count, so a system that already reached its total stops
        /// again after one more particle.
        /// </summary>
        public void Start()
        {
            CanGenerateParticles = true;
        }


        /// <summary>
        /// The parameter is this frame's step and shadows the field; this.elapsedTime is the system
        /// clock. Emission, simulation and vertex building use the clock before this frame's step,
        /// and removal uses it after.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (CanGenerateParticles == true)
            {
                // With EmissionFrequency 0.05 and a 0.12 s step: countdown 0.05 → -0.07, emit →
                // -0.02, emit → 0.03. That is two particles.
                countdown -= elapsedTime;
                while (countdown <= 0)
                {
                    if (unusedParticles != null)
                    {
                        newParticle = unusedParticles;
                        unusedParticles = unusedParticles.next;
                        // The emitter fills position and direction in local space.
                        Emitter.GenerateRay(out newParticle.position,
                                            out newParticle.velocity);

                        // Moves the spawn point into world space, so stored positions, and the
                        // vertices built from them, are already in world space.
                        Vector3.Transform(ref newParticle.position, ref WorldMatrix,
                                     out newParticle.position);

                        if (UseCustomVelocity == true && AutoDirection == false)
                        {
                            newParticle.velocity.X = CustomVelocityMin.X + (float)random.NextDouble() * (CustomVelocityMax.X - CustomVelocityMin.X);
                            newParticle.velocity.Y = CustomVelocityMin.Y + (float)random.NextDouble() * (CustomVelocityMax.Y - CustomVelocityMin.Y);
                            newParticle.velocity.Z = CustomVelocityMin.Z + (float)random.NextDouble() * (CustomVelocityMax.Z - CustomVelocityMin.Z);
                        }
                        else
                        {
                            // The emitter direction is passed through TransformRotation with
                            // WorldMatrix, so it follows the system's orientation.
                            LANVANIAMathUtilities.TransformRotation(ref newParticle.velocity, ref WorldMatrix, out particleWorldVelocity);
                            newParticle.velocity = particleWorldVelocity;

                            if (AutoDirection == true)
                            {
                                // Unit vector from the emitter origin to the spawn point.
                                newParticle.velocity = newParticle.position - WorldMatrix.Translation;
                                newParticle.velocity.Normalize();
                            }

                        }
                        // Gives the first frame's collision test a segment that starts at the
                        // spawn point.
                        newParticle.previousPosition = newParticle.position;

                        // The direction, or the custom velocity, is scaled by one speed picked
                        // uniformly between min and max.
                        if (MinParticleSpeed == MaxParticleSpeed)
                        {
                            newParticle.velocity *= MinParticleSpeed;
                        }
                        else
                        {
                            newParticle.velocity *= MinParticleSpeed + ((float)random.NextDouble() * (MaxParticleSpeed - MinParticleSpeed));
                        }

                        newParticle.creationTime = this.elapsedTime;

                        // The lifetime is picked uniformly in [MinParticleAge, MaxParticleAge];
                        // with 4 and 6 and a random value of 0.5, the particle expires 5 s after
                        // creation.
                        newParticle.expireTime = this.elapsedTime +
                            MathHelper.Lerp(MinParticleAge, MaxParticleAge,
                            (float)random.NextDouble());


                        newParticle.next = null;

                        newParticle.XSize = MinParticleWidthSize + RandomFloat() *
                            (MaxParticleWidthSize - MinParticleWidthSize);

                        newParticle.YSize = MinParticleHeightSize + RandomFloat() *
                            (MaxParticleHeightSize - MinParticleHeightSize);

                        if (KeepSizeSquare == true)
                        {
                            newParticle.XSize = newParticle.YSize;
                        }

                        newParticle.mass = ParticleMass;

                        newParticle.collideCount = 0;

                        newParticle.color = StartColor;
                        newParticle.EndColor = EndColor;

                        if (UseRandomQuad == true)
                        {
                            // Next(0, 4) yields 0–3, which the simulate loop maps to texture
                            // quadrants.
                            newParticle.Quad = random.Next(0, 4);
                        }

                        // Even odds of using the second colour pair, but only when per-channel
                        // blending is off.
                        if (RandomBetween2Color == false && Random2Color == true && random.Next(100) < 50)
                        {
                            newParticle.color = StartColor2;
                            newParticle.EndColor = EndColor2;
                        }

                        if (RandomBetween2Color == true)
                        {
                            newParticle.color.X = MathHelper.Lerp(StartColor.X, StartColor2.X, RandomFloat());
                            newParticle.color.Y = MathHelper.Lerp(StartColor.Y, StartColor2.Y, RandomFloat());
                            newParticle.color.Z = MathHelper.Lerp(StartColor.Z, StartColor2.Z, RandomFloat());
                            newParticle.color.W = MathHelper.Lerp(StartColor.W, StartColor2.W, RandomFloat());

                            newParticle.EndColor.X = MathHelper.Lerp(EndColor.X, EndColor2.X, RandomFloat());
                            newParticle.EndColor.Y = MathHelper.Lerp(EndColor.Y, EndColor2.Y, RandomFloat());
                            newParticle.EndColor.Z = MathHelper.Lerp(EndColor.Z, EndColor2.Z, RandomFloat());
                            newParticle.EndColor.W = MathHelper.Lerp(EndColor.W, EndColor2.W, RandomFloat());
                        }

                        // Anchor for the move-towards lerps.
                        newParticle.StartPosition = newParticle.position;

                        newParticle.FlipX = 0;
                        newParticle.FlipY = 0;

                        // Stored as 0 or 1 floats and passed to the vertex as FlipXY.
                        if (RandomFlipX == true && random.Next(100) < 50) { newParticle.FlipX = 1; }
                        if (RandomFlipY == true && random.Next(100) < 50) { newParticle.FlipY = 1; }

                        // Pushes the new particle onto the head of the live list.
                        newParticle.next = usedParticles;
                        usedParticles = newParticle;

                        countdown += EmissionFrequency;

                        TotalParticlesMade += 1;

                        if (StopAtTotal == true && TotalParticlesMade >= TotalParticlesToMake)
                        {
                            CanGenerateParticles = false;
                        }

                    }
                    else
                    {
                        break;
                    }
                }

                // Drops any backlog left after the pool ran dry. For example, -0.12 becomes 0.03,
                // so freed particles don't come out in a burst next frame.
                while (countdown <= 0) { countdown += EmissionFrequency; }
            }

            // Simulate all the particles.
            collideT = 0;
            collideNormal = Vector3.Zero;
            renderParticleCount = 0;

            for (Particle p = usedParticles; p != null; p = p.next)
            {
                // Velocity is updated before position, so this frame's gravity already moves the
                // particle this frame.
                p.velocity += elapsedTime * p.mass * Gravity;

                // Keeps the segment from the last position to the new one for the Reflector's
                // sweep test.
                p.previousPosition = p.position;
                p.position += p.velocity * elapsedTime;

                // A size that falls to zero or below jumps back to 1. For example, 0.3 shrinking
                // by 1 unit/s over 0.5 s gives -0.2, which becomes 1.
                p.XSize -= SizeChange * elapsedTime;
                if (p.XSize <= 0) { p.XSize = 1; }
                p.YSize -= SizeChange * elapsedTime;
                if (p.YSize <= 0) { p.YSize = 1; }

                // 0 at creation and 1 at expiry. With creation 2, expiry 7 and clock 4.5, life =
                // 2.5 / 5 = 0.5.
                p.life = (this.elapsedTime - p.creationTime) /
                    (p.expireTime - p.creationTime);

                // Without a Reflector, no collision is tested.
                if (Reflector != null && Reflector.CollideParticle(ref p.previousPosition, ref p.position,
                 ref collideT, ref collideNormal))
                {
                    // Point on the segment where the hit happened, found from the fraction
                    // collideT.
                    Vector3 impactLocation = p.previousPosition + collideT * (p.position - p.previousPosition);
                    // The part of the step past the impact is mirrored by the Reflected helper
                    // about the surface normal and scaled by the bounce.
                    Vector3 reflection = ParticleBounce *
                        LANVANIAMathUtilities.Reflected(impactLocation - p.position, collideNormal);
                    p.position = impactLocation + reflection;

                    p.velocity = ParticleBounce * LANVANIAMathUtilities.Reflected(-p.velocity, collideNormal);
                    p.collideCount += 1;
                }

                // MathHelper.Lerp is unclamped, so when life × MoveMultiplier exceeds 1 the
                // particle overshoots the target.
                if (MoveXTowards == true) { p.position.X = MathHelper.Lerp(p.StartPosition.X, TargetX, p.life * MoveMultiplier); }
                if (MoveYTowards == true) { p.position.Y = MathHelper.Lerp(p.StartPosition.Y, TargetY, p.life * MoveMultiplier); }
                if (MoveZTowards == true) { p.position.Z = MathHelper.Lerp(p.StartPosition.Z, TargetZ, p.life * MoveMultiplier); }

                // Colour fades per channel from the start colour to the end colour over the
                // particle's life.
                PColor.X = MathHelper.Lerp(p.color.X, p.EndColor.X, p.life);
                PColor.Y = MathHelper.Lerp(p.color.Y, p.EndColor.Y, p.life);
                PColor.Z = MathHelper.Lerp(p.color.Z, p.EndColor.Z, p.life);
                PColor.W = MathHelper.Lerp(p.color.W, p.EndColor.W, p.life);

                // Only the upper bound is clamped; alpha below zero is passed on as is.
                if (PColor.W > 1) { PColor.W = 1; }

                TextureMinX = 0;
                TextureMaxX = 1;
                TextureMinY = 0;
                TextureMaxY = 1;

                if (UseRandomQuad == true)
                {
                    // Quad 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right.
                    if (p.Quad == 0 || p.Quad == 2) { TextureMinX = 0; TextureMaxX = 0.49f; }
                    else { TextureMinX = 0.5f; TextureMaxX = 1; }

                    if (p.Quad == 0 || p.Quad == 1) { TextureMinY = 0; TextureMaxY = 0.49f; }
                    else { TextureMinY = 0.49f; TextureMaxY = 1; }
                }

                // A particle whose life has reached 1 is no longer drawn, but it stays in the live
                // list until the removal pass below.
                if (p.life < 1
                    && p.XSize > 0 && p.YSize > 0)
                {
                    // Two triangles, (min,min)(min,max)(max,max) and (min,min)(max,max)(max,min).
                    // Each vertex carries the same centre, size, flips and colour and differs only
                    // in texture coordinate.
                    v2.X = TextureMinX; v2.Y = TextureMinY;
                    BillboardVertices[renderParticleCount].Set(p.position, Vector3.Up, v2, p.XSize, p.YSize, p.FlipX, p.FlipY, PColor);
                    renderParticleCount++;

                    v2.X = TextureMinX; v2.Y = TextureMaxY;
                    BillboardVertices[renderParticleCount].Set(p.position, Vector3.Up, v2, p.XSize, p.YSize, p.FlipX, p.FlipY, PColor);
                    renderParticleCount++;

                    v2.X = TextureMaxX; v2.Y = TextureMaxY;
                    BillboardVertices[renderParticleCount].Set(p.position, Vector3.Up, v2, p.XSize, p.YSize, p.FlipX, p.FlipY, PColor);
                    renderParticleCount++;

                    v2.X = TextureMinX; v2.Y = TextureMinY;
                    BillboardVertices[renderParticleCount].Set(p.position, Vector3.Up, v2, p.XSize, p.YSize, p.FlipX, p.FlipY, PColor);
                    renderParticleCount++;

                    v2.X = TextureMaxX; v2.Y = TextureMaxY;
                    BillboardVertices[renderParticleCount].Set(p.position, Vector3.Up, v2, p.XSize, p.YSize, p.FlipX, p.FlipY, PColor);
                    renderParticleCount++;

                    v2.X = TextureMaxX; v2.Y = TextureMinY;
                    BillboardVertices[renderParticleCount].Set(p.position, Vector3.Up, v2, p.XSize, p.YSize, p.FlipX, p.FlipY, PColor);
                    renderParticleCount++;
                }
            }

            // Increment our timer.
            this.elapsedTime += elapsedTime;

            // Remove any particles which are finished.

            CheckParticle = usedParticles;
            // A null LastCheckedParticle means the particle being removed is the head of the live
            // list.
            LastCheckedParticle = null;
            while (CheckParticle != null)
            {
                // Strictly less, so a particle is kept while its expire time equals the clock.
                if (CheckParticle.expireTime < this.elapsedTime)
                {
                    nextUsedParticle = CheckParticle.next;
                    newUnusedParticle = CheckParticle;
                    // Pushes the expired particle onto the head of the free list.
                    newUnusedParticle.next = unusedParticles;

                    unusedParticles = newUnusedParticle;

                    CheckParticle = nextUsedParticle;

                    // Splices the removed particle out by linking its predecessor to its
                    // successor.
                    if (LastCheckedParticle != null)
                    {
                        LastCheckedParticle.next = CheckParticle;
                    }
                    else
                    {
                        usedParticles = CheckParticle;
                    }
                }
                else
                {
                    LastCheckedParticle = CheckParticle;
                    CheckParticle = CheckParticle.next;
                }
            }
        }

        /// <summary>
        /// Must run whenever the camera or WorldMatrix changes, before systems are sorted with
        /// CompareTo.
        /// </summary>
        public void UpdateViewPosition(Matrix viewMatrix)
        {
            this.viewZ = Vector3.Transform(this.WorldMatrix.Translation, viewMatrix).Z;
        }

        /// <summary>
        /// Draws the vertices built by the most recent Update, with the texture that is current at
        /// draw time.
        /// </summary>
        public void Draw(GraphicsDevice device, ref Matrix view, ref Matrix projection)
        {
            if (renderParticleCount > 0)
            {
                effect.CurrentTechnique = effect.Techniques[0];

                // No world matrix is set because the vertex positions are already in world space.
                effect.Parameters["View"].SetValue(view);
                effect.Parameters["Projection"].SetValue(projection);
                effect.Parameters["Texture"].SetValue(this.texture);

                // Sets the same culling, blend and depth states before each pass is applied.
                for (int p = 0; p < effect.CurrentTechnique.Passes.Count; p++)
                {
                    device.RasterizerState = RasterizerState.CullCounterClockwise;
                    device.BlendState = BlendState.Opaque;
                    device.DepthStencilState = DepthStencilState.Default;
                    effect.CurrentTechnique.Passes[p].Apply();

                    // Triangle count is vertices / 3; for example, 10 particles → 60 vertices → 20
                    // triangles.
                    device.DrawUserPrimitives(PrimitiveType.TriangleList,
                                BillboardVertices, 0,
                                renderParticleCount / 3, vertexDeclaration);
                }

                // Leaves the device in these states after drawing.
                device.RasterizerState = RasterizerState.CullCounterClockwise;
                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.Default;
            }
        }

        /// <summary>
        /// Uniform value in [0, 1) from the shared generator.
        /// </summary>
        static float RandomFloat()
        {
            return (float)random.NextDouble();
        }

        /// <summary>
        /// Replaces the emitter with a new StandardParticleEmitter; the local variable shadows the
        /// field, which is assigned through this.
        /// </summary>
        public void SetEmitterToCircle(float Radius, Vector3 Direction)
        {
            StandardParticleEmitter Emitter = new StandardParticleEmitter();
            Emitter.Shape = StandardParticleEmitterShape.Circle;
            Emitter.CircleRadius = Radius;
            Emitter.EmitDirection = Direction;
            this.Emitter = Emitter;
        }


        /// <summary>
        /// Depth is stored as the rectangle's height.
        /// </summary>
        public void SetEmitterToRectangle(float Width, float Depth, Vector3 Direction, Vector3 XAxis, Vector3 YAxis)
        {
            StandardParticleEmitter Emitter = new StandardParticleEmitter();
            Emitter.Shape = StandardParticleEmitterShape.Rectangle;
            Emitter.RectangleHeight = Depth;
            Emitter.RectangleWidth = Width;
            Emitter.RectangleXAxis = XAxis;
            Emitter.RectangleYAxis = YAxis;
            Emitter.EmitDirection = Direction;
            this.Emitter = Emitter;
        }

        /// <summary>
        /// SizeChange takes ChangeWidth and shrinks both dimensions; ChangeHeight is not read.
        /// </summary>
        public void SetParticleSize(float minStartWidth, float minStartHeight, float maxStartWidth, float maxStartHeight, float ChangeWidth, float ChangeHeight)
        {

            this.MinParticleWidthSize = minStartWidth;
            this.MaxParticleWidthSize = maxStartWidth;
            this.MinParticleHeightSize = minStartHeight;
            this.MaxParticleHeightSize = maxStartHeight;
            this.SizeChange = ChangeWidth;
        }

        /// <summary>
        /// The current countdown is not touched; the new interval applies from the next emission
        /// onward.
        /// </summary>
        public void SetEmissionFrequency(float EmissionFrequency)
        {
            this.EmissionFrequency = EmissionFrequency;
        }

        /// <summary>
        /// Changes only the translation and keeps rotation. This affects newly emitted particles,
        /// the AutoDirection origin and viewZ, while live particles keep their world positions.
        /// </summary>
        public void SetPosition(Vector3 Position)
        {
            this.WorldMatrix.Translation = Position;
        }

        public void SetPosition(float PosX, float PosY, float PosZ)
        {
            SetPosition(new Vector3(PosX, PosY, PosZ));
        }

        public void SetGravity(Vector3 Gravity)
        {
            this.Gravity = Gravity;
        }

        /// <summary>
        /// ChangeSpeed is not read.
        /// </summary>
        public void SetParticleSpeed(float MinSpeed, float MaxSpeed, float ChangeSpeed)
        {
            this.MinParticleSpeed = MinSpeed;
            this.MaxParticleSpeed = MaxSpeed;
        }

        /// <summary>
        /// Each particle's lifetime is lerped between these at emission.
        /// </summary>
        public void SetParticleAge(float MinAge, float MaxAge)
        {
            this.MinParticleAge = MinAge;
            this.MaxParticleAge = MaxAge;
        }

        public void SetParticleColor(Vector4 Start, Vector4 End)
        {
            this.StartColor = Start;
            this.EndColor = End;
        }

        public void SetParticleStartColor(float r, float g, float b, float a)
        {
            StartColor.X = r; StartColor.Y = g; StartColor.Z = b; StartColor.W = a;
        }

        public void SetParticleEndColor(float r, float g, float b, float a)
        {
            EndColor.X = r; EndColor.Y = g; EndColor.Z = b; EndColor.W = a;
        }

        public void SetParticleStartColor2(float r, float g, float b, float a)
        {
            StartColor2.X = r; StartColor2.Y = g; StartColor2.Z = b; StartColor2.W = a;
        }

        public void SetParticleEndColor2(float r, float g, float b, float a)
        {
            EndColor2.X = r; EndColor2.Y = g; EndColor2.Z = b; EndColor2.W = a;
        }

        /// <summary>
        /// Once set, no method here clears the axis flag. The multiplier is shared, so the last
        /// move-towards call sets it for all three axes.
        /// </summary>
        public void SetParticleMoveTowardsX(float Location, float Multipler)
        {
            MoveXTowards = true;
            TargetX = Location;
            MoveMultiplier = Multipler;
        }

        public void SetParticleMoveTowardsY(float Location, float Multipler)
        {
            MoveYTowards = true;
            TargetY = Location;
            MoveMultiplier = Multipler;
        }

        public void SetParticleMoveTowardsZ(float Location, float Multipler)
        {
            MoveZTowards = true;
            TargetZ = Location;
            MoveMultiplier = Multipler;
        }

        public void SetUseCustomVelocity(bool Enable)
        {
            UseCustomVelocity = Enable;
        }

        public void SetMinCustomVeloctity(float x, float y, float z)
        {
            CustomVelocityMin.X = x;
            CustomVelocityMin.Y = y;
            CustomVelocityMin.Z = z;
        }

        public void SetMaxCustomVeloctity(float x, float y, float z)
        {
            CustomVelocityMax.X = x;
            CustomVelocityMax.Y = y;
            CustomVelocityMax.Z = z;
        }

        /// <summary>
        /// Also zeroes TotalParticlesMade, so the count restarts from now.
        /// </summary>
        public void SetTotalToMake(bool Enable, int Max)
        {
            StopAtTotal = Enable;
            TotalParticlesToMake = Max;
            TotalParticlesMade = 0;
        }

        public void SetTexture(Texture t)
        {
            this.texture = t;
        }

        /// <summary>
        /// Also turns on Random2Color.
        /// </summary>
        public void SetSecondColor(Vector4 Start2, Vector4 End2)
        {
            Random2Color = true;
            StartColor2 = Start2;
            EndColor2 = End2;
        }

        /// <summary>
        /// Vertex layout for the billboard shader; field order must match the byte offsets in
        /// Elements.
        /// </summary>
        struct BillboardVertex
        {
            /// <summary>
            /// 12 (position) + 12 (normal) + 8 (texcoord) + 4 (width) + 4 (height) + 8 (flip) + 16
            /// (colour) = 64 bytes.
            /// </summary>
            public const int Size = 64;

            private Vector3 position;
            private Vector3 normal;
            private Vector2 texcoord;
            private float width;
            private float height;
            private Vector2 FlipXY;
            private Vector4 color;

            public void Set(Vector3 position, Vector3 normal,
                            Vector2 texcoord, float width, float height,
                            float FlipX, float FlipY, Vector4 color)
            {
                this.position = position;
                this.normal = normal;
                this.texcoord = texcoord;
                this.width = width;
                this.height = height;
                this.color = color;

                this.FlipXY.X = FlipX;
                this.FlipXY.Y = FlipY;

            }

            /// <summary>
            /// Width, height and the flip pair go to the shader as TEXCOORD1, TEXCOORD2 and
            /// TEXCOORD3.
            /// </summary>
            public static VertexElement[] Elements = new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector3,
                    VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3,
                    VertexElementUsage.Normal, 0),
                new VertexElement(24, VertexElementFormat.Vector2,
                    VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(32, VertexElementFormat.Single,
                    VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(36, VertexElementFormat.Single,
                    VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(40, VertexElementFormat.Vector2,
                    VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(48, VertexElementFormat.Vector4,
                    VertexElementUsage.Color, 0)
            };
        }

        /// <summary>
        /// One pooled particle; next links it into whichever of the two lists currently holds it.
        /// </summary>
        class Particle
        {
            public Vector3 previousPosition;
            public Vector3 position;
            public Vector3 StartPosition;
            public Vector3 velocity;
            public float creationTime;
            public float expireTime;
            public float XSize;
            public float YSize;
            public Vector4 color;
            public Vector4 EndColor;

            public bool UseCustomVelocity;
            public Vector3 CustomVelocity;

            public float FlipX;
            public float FlipY;

            public int Quad;

            /// <summary>
            /// Fraction of the lifetime elapsed, recomputed each Update and used for colour fading
            /// and the move-towards lerps.
            /// </summary>
            public float life;
            public float mass;
            /// <summary>
            /// Bounce count, reset to zero on emission and incremented on each Reflector hit.
            /// </summary>
            public int collideCount;

            public Particle next;
        }
    }
}
