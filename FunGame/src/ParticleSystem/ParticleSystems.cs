/*
 * Defines each concrete particle system only through one Set call in its constructor, giving the
 * texture, capacity, lifetime in seconds, horizontal speed range, colour pair, start and end size,
 * and whether it blends additively. Several pairs differ only in colour, which lets an enemy
 * effect match the player's one in shape. Capacity divided by lifetime gives the steady emission
 * rate a system can sustain before AddParticle starts dropping particles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace FunGame.ParticleSystem
{
    /// <summary>
    /// Particles grow from 30 to 60 units over 0.8 seconds. At most 500 per second can be
    /// sustained.
    /// </summary>
    public class AuraParticleSystem : ParticleSystem
    {
        public AuraParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/lensFlare", 400, 0.8, 20, 60, new Color(80, 200, 255), Color.White, 30, 60, true); }
    }
    /// <summary>
    /// The beam particles shrink from 12 to 4 units over 0.4 seconds, which sustains up to 2000 per
    /// second.
    /// </summary>
    public class BeamParticleSystem : ParticleSystem
    {
        public BeamParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/lightning", 800, 0.4, 40, 120, Color.LightBlue, Color.White, 12, 4, true); }
    }
    /// <summary>
    /// The same settings as the beam system, in red and pink.
    /// </summary>
    public class EnemyBeamParticleSystem : ParticleSystem
    {
        public EnemyBeamParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/lightning", 800, 0.4, 40, 120, Color.Red, Color.Pink, 12, 4, true); }
    }
    /// <summary>
    /// The fastest outward push of the lightning systems, at 100 to 300 units per second.
    /// </summary>
    public class EmpParticleSystem : ParticleSystem
    {
        public EmpParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/lightning", 300, 0.6, 100, 300, Color.Cyan, Color.White, 40, 80, true); }
    }
    /// <summary>
    /// A capacity of 1500 over 0.5 seconds allows 3000 particles per second before drops.
    /// </summary>
    public class EngineTrailParticleSystem : ParticleSystem
    {
        public EngineTrailParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/engine", 1500, 0.5, 0, 10, Color.Orange, Color.LightYellow, 14, 4, true); }
    }
    /// <summary>
    /// This differs from the player trail only in its texture and its colours.
    /// </summary>
    public class EnemyEngineTrailParticleSystem : ParticleSystem
    {
        public EnemyEngineTrailParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/engineEnemy", 1500, 0.5, 0, 10, Color.Red, Color.Pink, 14, 4, true); }
    }
    /// <summary>
    /// Particles shrink from 30 to 10 units over one second. At most 600 per second can be
    /// sustained.
    /// </summary>
    public class RepairParticleSystem : ParticleSystem
    {
        public RepairParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/lensFlare", 600, 1, 0, 40, Color.Green, Color.LightGreen, 30, 10, true); }
    }
    public class EnemyRepairParticleSystem : ParticleSystem
    {
        public EnemyRepairParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/lensFlare", 600, 1, 0, 40, Color.Purple, Color.Violet, 30, 10, true); }
    }
    /// <summary>
    /// Non-additive, so the trail darkens what lies behind it instead of glowing. It grows from 8
    /// to 30 units.
    /// </summary>
    public class SeekerTrailParticleSystem : ParticleSystem
    {
        public SeekerTrailParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/smoke", 1500, 1.2, 0, 15, Color.SteelBlue, Color.White, 8, 30, false); }
    }
    public class EnemySeekerTrailParticleSystem : ParticleSystem
    {
        public EnemySeekerTrailParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/smoke", 1500, 1.2, 0, 15, Color.DarkRed, Color.Salmon, 8, 30, false); }
    }
    /// <summary>
    /// Small, fast sparks at 50 to 250 units per second, shrinking from 10 to 4 units.
    /// </summary>
    public class ExplosionSparkParticleSystem : ParticleSystem
    {
        public ExplosionSparkParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/explosionParticle", 800, 0.7, 50, 250, Color.Orange, Color.LightYellow, 10, 4, true); }
    }
    /// <summary>
    /// At most 800 particles per second are sustained over the 1.5 second lifetime.
    /// </summary>
    public class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/fire", 1200, 1.5, 10, 60, new Color(255, 120, 40), Color.Yellow, 40, 100, true); }
    }
    public class FireTrailParticleSystem : ParticleSystem
    {
        public FireTrailParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/whiteFire", 1500, 0.6, 0, 20, Color.OrangeRed, Color.Orange, 20, 40, true); }
    }
    /// <summary>
    /// The longest lifetime, at 4 seconds. A capacity of 1200 over 4 seconds sustains only 300
    /// particles per second.
    /// </summary>
    public class SmokeParticleSystem : ParticleSystem
    {
        public SmokeParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/smoke", 1200, 4, 5, 40, Color.DimGray, Color.Gray, 40, 160, false); }
    }
    public class SmokeTrailParticleSystem : ParticleSystem
    {
        public SmokeTrailParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/smoke2", 1500, 2, 0, 15, Color.Gray, Color.LightGray, 20, 70, false); }
    }
    /// <summary>
    /// Particles shrink from 80 to 20 units while moving outward fast.
    /// </summary>
    public class WarpInParticleSystem : ParticleSystem
    {
        public WarpInParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/lensFlare", 600, 1, 100, 400, Color.CornflowerBlue, Color.White, 80, 20, true); }
    }
    /// <summary>
    /// The largest particles, at 150 to 300 units.
    /// </summary>
    public class WarpIn2ParticleSystem : ParticleSystem
    {
        public WarpIn2ParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/whiteFire", 600, 1.5, 20, 120, Color.BlueViolet, Color.LightCyan, 150, 300, true); }
    }
    /// <summary>
    /// The largest capacity. 2000 over 1.5 seconds sustains about 1333 particles per second.
    /// </summary>
    public class RocketTrailParticleSystem : ParticleSystem
    {
        public RocketTrailParticleSystem(Game game, ContentManager content) : base(game, content)
        { Set("Images/smoke3", 2000, 1.5, 0, 10, Color.DarkGray, Color.WhiteSmoke, 8, 40, false); }
    }
}
