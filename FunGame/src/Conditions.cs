/*
 * Boolean checks that compare a ship's kinematics (K.position, K.velocity, K.orientation) with
 * those of a target entity. The methods taking two entities and a threshold do the geometry. The
 * Enemy/Scene overloads pick the entities from the enemy (Ship, CurrentTarget, TempTarget,
 * NearestPlayer) and supply fixed thresholds. Several of them also store the entity they matched
 * in enemy.TempTarget.Ship, so the TempTarget checks give results relative to whichever of those
 * checks last matched.
 */
using Microsoft.Xna.Framework;

namespace FunGame {
  public struct Conditions {
    /// <summary>
    /// Dividing by Pi turns the angular distance into a fraction of a half turn, so a threshold of
    /// 0.1 accepts directions within 0.1·π radians (18°).
    /// </summary>
    public bool IsMatchingVelocityDirectionWithTarget(Entity ship, Entity target, float threshold) {
      if (threshold < 0 || threshold > 1) {
        throw new System.ArgumentException("Negative or > 1 threshold given");
      }
      var ship_angle   = (float)AngleHelper.GetAngle(ship.K.velocity);
      var target_angle = (float)AngleHelper.GetAngle(target.K.velocity);
      var ang_dist     = (float)AngleHelper.AngularDistance(ship_angle, target_angle) / MathHelper.Pi;
      return ang_dist < threshold;
    }

    public bool IsMatchingSpeedWithTarget(Entity ship, Entity target, float threshold) {
      if (threshold < 0 || threshold > 1) {
        throw new System.ArgumentException("Negative or > 1 threshold given");
      }
      // The 0..1 threshold is scaled by 35 and then squared, and the result is compared with the
      // gap between squared speeds. For example, threshold 0.1 gives a limit of 3.5² = 12.25.
      // Speeds 10 and 10.5 give |100 − 110.25| = 10.25, which is within the limit, so the result
      // is true.
      threshold = threshold * 35;
      float delta_len_sq = System.Math.Abs(ship.K.velocity.LengthSquared() - target.K.velocity.LengthSquared());
      if (delta_len_sq > threshold * threshold) {
        return false;
      }
      return true;
    }

    public bool IsMatchingVelocityWithTarget(Entity ship, Entity target, float threshold) {
      if (threshold < 0 || threshold > 1) {
        throw new System.ArgumentException("Negative or > 1 threshold given");
      }
      // Both sub-checks get the same threshold, so it scales the speed tolerance and the direction
      // tolerance together.
      return IsMatchingSpeedWithTarget(ship, target, threshold) && IsMatchingVelocityDirectionWithTarget(ship, target, threshold);
    }

    public bool IsArrivedAtTarget(Entity ship, Entity target, float threshold) {
      // Only the distance uses the caller's threshold. The velocity match is always held to the
      // tight 0.02 tolerance.
      return IsNearTarget(ship, target, threshold) && IsMatchingVelocityWithTarget(ship, target, 0.02f);
    }

    public bool IsNearTarget(Entity ship, Entity target, float threshold) {
      if (threshold < 0) {
        throw new System.ArgumentException("Negative threshold given");
      }
      // Squared distances are compared, which avoids a square root. The test is strict, so a
      // threshold of 0 never counts as near.
      float dist_sq = Vector2.DistanceSquared(target.K.position, ship.K.position);
      if (dist_sq < threshold * threshold) {
        return true;
      }
      return false;
    }

    public bool IsDistanceGreaterThan(Entity ship, Entity target, float threshold) {
      if (threshold < 0) {
        throw new System.ArgumentException("Negative threshold given");
      }
      // Also strict, so a distance exactly equal to the threshold is neither near nor greater.
      float dist_sq = Vector2.DistanceSquared(target.K.position, ship.K.position);
      if (dist_sq > threshold * threshold) {
        return true;
      }
      return false;
    }

    public bool IsFacingTarget(Entity ship, Entity target, float threshold) {
      if (threshold < 0) {
        throw new System.ArgumentException("Negative threshold given");
      }
      // Here the threshold is in radians and is used as is, unlike the velocity-direction check,
      // which normalises by Pi.
      var ab_axis = target.K.position - ship.K.position;
      var angle = AngleHelper.AngularDistance(AngleHelper.GetAngle(ab_axis), ship.K.orientation);
      if (angle < threshold) {
        return true;
      }
      return false;
    }

    public bool IsFacingAwayFromTarget(Entity ship, Entity target, float threshold) {
      if (threshold < 0) {
        throw new System.ArgumentException("Negative threshold given");
      }
      var ab_axis = target.K.position - ship.K.position;
      // Adding Pi reverses the ship-to-target axis, so this is true when the ship's orientation
      // points directly away from the target.
      var angle = AngleHelper.AngularDistance(AngleHelper.GetAngle(ab_axis) + MathHelper.Pi, ship.K.orientation);
      if (angle < threshold) {
        return true;
      }
      return false;
    }

    public bool IsFacingAtTarget(Enemy enemy, Scene scene) {
      return IsFacingTarget(enemy.Ship, enemy.CurrentTarget.Ship, 0.1f);
    }

    public bool IsFacingTowardsTarget(Enemy enemy, Scene scene) {
      // PiOver2 accepts any orientation within 90° of the line to the target.
      return IsFacingTarget(enemy.Ship, enemy.CurrentTarget.Ship, MathHelper.PiOver2);
    }

    public bool IsOutsideTargetFormation(Enemy enemy, Scene scene) {
      // The threshold is 2500 plus the target's collision radius, used as a plain distance. With a
      // radius of 20, the ship must be at least 2520 away to count as outside.
      return !IsNearTarget(enemy.Ship, enemy.CurrentTarget.Ship, 50*50 + enemy.CurrentTarget.Ship.Attributes.CollisionRadius);
    }

    public bool IsInsideTargetFormation(Enemy enemy, Scene scene) {
      return IsNearTarget(enemy.Ship, enemy.CurrentTarget.Ship, 50*50 + enemy.CurrentTarget.Ship.Attributes.CollisionRadius);
    }

    public bool IsInsideTargetRange(Enemy enemy, Scene scene) {
      var ship   = enemy.Ship;
      var target = enemy.CurrentTarget.Ship;
      // If the ship has neither guns nor turrets, rng stays 0, and only the two collision radii
      // set the range. The first fixed gun is preferred over the first turret.
      float rng  = 0;
      if (ship.Attributes.NumGuns > 0) {
        rng = ship.FixedGuns[0].Attributes.TargetRange;
      } else if (ship.Attributes.NumTurrets > 0) {
        rng = ship.Turrets[0].Attributes.TargetRange;
      } //assumed that gun attack range > turret attack range (generally)
      return IsNearTarget(ship, target, rng + ship.Attributes.CollisionRadius + target.Attributes.CollisionRadius);
    }

    public bool IsNearTargetCollision(Enemy enemy, Scene scene) {
      var ship = enemy.Ship;
      var target = enemy.CurrentTarget.Ship;
      // On a match, this records the current target as TempTarget for the later TempTarget checks.
      if (IsNearTarget(ship, target, ship.Attributes.CollisionRadius + target.Attributes.CollisionRadius)) {
        enemy.TempTarget.Ship = enemy.CurrentTarget.Ship;
        return true;
      }
      return false;
    }

    public bool IsTargetOutsideRange(Enemy enemy, Scene scene) {
      var ship   = enemy.Ship;
      var target = enemy.CurrentTarget.Ship;
      float rng  = 0;
      if (ship.Attributes.NumGuns > 0) {
        rng = ship.FixedGuns[0].Attributes.TargetRange;
      } else if (ship.Attributes.NumTurrets > 0) {
        rng = ship.Turrets[0].Attributes.TargetRange;
      } //assumed that gun attack range > turret attack range (generally)      
      // Uses the same range as IsInsideTargetRange. Because both tests are strict, a distance
      // exactly at the range satisfies neither.
      return IsDistanceGreaterThan(ship, target, rng + ship.Attributes.CollisionRadius + target.Attributes.CollisionRadius);
    }

    public bool IsMatchingVelocityWithTarget(Enemy enemy, Scene scene) {
      return IsMatchingVelocityWithTarget(enemy.Ship, enemy.CurrentTarget.Ship, 0.1f);
    }

    public bool IsOutsideTempTargetCollisionRadius(Enemy enemy, Scene scene) {
      // Reads whatever entity the last matching crowding or collision check stored in TempTarget.
      return IsDistanceGreaterThan(enemy.Ship, enemy.TempTarget.Ship, 
        enemy.Ship.Attributes.CollisionRadius + enemy.TempTarget.Ship.Attributes.CollisionRadius);
    }

    public bool IsOutsideTempTargetTrueCollisionRadius(Enemy enemy, Scene scene) {
      var ship   = enemy.Ship;
      var target = enemy.TempTarget.Ship;
      var target_coll_rad = target.Attributes.CollisionRadius;
      // The coarse test uses only the target's radius, not the sum of both radii. Beyond that
      // radius, the ship is always outside.
      if (Vector2.Distance(ship.K.position, target.K.position) < target_coll_rad) {
        if (target.Attributes.NumCollisionRects == 0) {
          return false; //no collision rects, and within radius == colliding
        }
        foreach (var rect in target.CollisionRects) {
          // The ship's position is tested against each rectangle using the target's orientation.
          // Inside the radius but outside every rectangle still counts as outside.
          if (rect.Contains(ship.K.position, target.K.orientation)) {
            return false; //in at least one collision rect
          }
        }
      }    
      return true;
    }

    public bool IsNearTargetTrueCollision(Enemy enemy, Scene scene) {
      var ship   = enemy.Ship;
      var target = enemy.CurrentTarget.Ship;
      var target_coll_rad = target.Attributes.CollisionRadius;
      // This mirrors IsOutsideTempTargetTrueCollisionRadius, but for CurrentTarget.
      if (Vector2.Distance(ship.K.position, target.K.position) < target_coll_rad) {
        if (target.Attributes.NumCollisionRects == 0) {
          // This path returns true without updating TempTarget. Only a rectangle hit records it.
          return true; //no collision rects, and within radius == colliding
        }
        foreach (var rect in target.CollisionRects) {
          if (rect.Contains(ship.K.position, target.K.orientation)) {
            enemy.TempTarget.Ship = enemy.CurrentTarget.Ship;
            return true; //in at least one collision rect
          }
        }
      }    
      return false;
    }

    public bool IsCrowdingOtherEnemies(Enemy enemy, Scene scene) {
      var ship = enemy.Ship;
      var coll_rad = ship.Attributes.CollisionRadius;
      var sztype = (int)ship.Attributes.SizeType;
      Ship target = null;
      var ship_pos = ship.K.position;
      float dist_sq = 0;
      // Small ships look only at their own squadron. Other sizes scan every scene enemy and then
      // the gate segments. Stations are skipped, as are targets of a smaller size type. The first
      // match found wins.
      if ((int)ship.Attributes.SizeType == (int)SharedContent.ShipSizeType.Small) {
        var squadron = enemy.Formation.Squadron;
        foreach (var enm in squadron) {
          target = enm.Ship;
          // The summed radii are squared by hand here, which is equivalent to calling
          // IsNearTarget.
          dist_sq = coll_rad + target.Attributes.CollisionRadius;
          dist_sq *= dist_sq;
          if (target != ship && !target.IsEnemyStation && 
              sztype <= (int)target.Attributes.SizeType && 
              Vector2.DistanceSquared(ship_pos, target.K.position) < dist_sq &&
              IsMatchingVelocityWithTarget(ship, target, 0.3f)) {
            enemy.TempTarget.Ship = target;
            return true;
          }
        }
      } else {
        var enemies = scene.Enemies;
        foreach (var enm in enemies) {
          target = enm.Ship;
          if (target != ship && !target.IsEnemyStation &&
              sztype <= (int)target.Attributes.SizeType &&
              IsNearTarget(ship, target, coll_rad + target.Attributes.CollisionRadius) &&
              IsMatchingVelocityWithTarget(ship, target, 0.3f)) {
            enemy.TempTarget.Ship = target;
            return true;
          }
        }
        //also check gates
        foreach (var gate_seg in scene.Spawner.Gates) {
          if (IsNearTarget(ship, gate_seg, coll_rad + gate_seg.Attributes.CollisionRadius)) {
            enemy.TempTarget.Ship = gate_seg;
            return true;
          }
        }
      }
      return false;
    }

    public bool IsCrowdingFriendlies(Enemy enemy, Scene scene) {
      var ship   = enemy.Ship;
      var target = enemy.NearestPlayer;
      // A player only counts as crowded when the enemy is also moving with it at a 0.3 tolerance.
      if (IsNearTarget(ship, target, ship.Attributes.CollisionRadius + target.Attributes.CollisionRadius)
        && IsMatchingVelocityWithTarget(ship, target, 0.3f)) {
        enemy.TempTarget.Ship = target;
        return true;
      }
      return false;
    }

    public bool IsCrowding(Enemy enemy, Scene scene) {
      // Friendlies are checked first. If both checks would match, evaluation stops there and
      // TempTarget holds the player.
      return IsCrowdingFriendlies(enemy, scene) || IsCrowdingOtherEnemies(enemy, scene);
    }

    public bool HasArrived(Enemy enemy, Scene scene) {
      bool res = enemy.Arrived;
      // Reading the flag also clears it, so each arrival reports true only once.
      if (res) { enemy.Arrived = false; }
      return res;
    }
  }
}
