using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
   /// <summary>
   /// Carrier AI that picks targets from team sensor data and steers with a state machine over
   /// mFlightPath.
   /// </summary>
   [Serializable()]
   public class CarrierGuidance : AIGuidance { 
        protected override void FindTarget()
        {
            // The search runs with or without forward thrusters: a patrolling carrier hunts (and, when
            // the server allows it, fights carriers), one without an engine turns in place.
            List<SensorReturn> keptSensorinfo = null;
            // The known enemies are copied under the lock so the loop is not affected by sensor
            // updates from elsewhere.
            lock(OwnerPlayer.Team.SensorData.InstanceLock)
            {
            keptSensorinfo = new List<SensorReturn>(OwnerPlayer.Team.SensorData.KnownEnemies);
            }


            Component bestTarget = null;
            float bestTargetScore = float.MaxValue;
            foreach (SensorReturn sr in keptSensorinfo)
            {
                // Carrier-on-carrier targets are skipped unless the server option allows them.
                if (OwnerVehicle.IsMothership && sr.TargetComponent.OwnerVehicle.IsMothership
                    && !World.GimbalGameInstance.ServerOptions.CarrierFightsCarrier)
                    continue;

                float d = (sr.TargetComponent.AbsolutePosition - AbsolutePosition).Length();
                // Halving the current target's distance makes a switch need a new target under
                // half as far, which stops flip-flopping between enemies at similar range.
                if (sr.TargetComponent.Alive && sr.TargetComponent == mCurrentTarget)
                    d *= 0.5f; //fixate

                if (sr.TargetComponent.Alive && d < bestTargetScore)
                {
                    bestTargetScore = d;
                    bestTarget = sr.TargetComponent;
                }
            }

            // When every enemy is lost, the ship flies to where a non-carrier target was last
            // seen.
            if (bestTarget == null && mCurrentTarget != null && !mCurrentTarget.IsMotherShip)
            {
                GoToWayPoint(mCurrentTarget.AbsolutePosition);
            }

            mCurrentTarget = bestTarget;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (GimbalGameManager.ClientOptions.DebugMode && mWaypoints.Count > 0)
            {
                //draw here
                Texture2D circleTexture = Utility.LoadTexture("com");
                spriteBatch.Draw(circleTexture, mWaypoints.Peek(), null,
                    new Color(255, 0, 0, 255),
                    0, new Vector2(circleTexture.Width / 2, circleTexture.Height / 2), 20f,
                    SpriteEffects.None, 0f);
            }
            base.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
        }


        protected override void Think()
        {

            Component my = RootParentAttachment;


            mCurrentTargetPosition = Vector2.Zero;

            // Look-ahead grows with forward speed (negative Y is forward): at 100 units of forward
            // speed it adds 400 to three times the outer radius.
            float speed = -my.TotalVelocity.Y * 4;
            float distance = my.OuterRadius * 3;

            mAvoid = false;
            
            // The probe points are image pixel positions, shifted by the center of mass so they
            // are relative to the root part.
            Vector2 off = -RootParentAttachment.OriginalPhysics.ImageCenterOfMass;
            if (
                Look(0, speed + distance, off + new Vector2(12, 790)) ||
                Look(-MathHelper.Pi / 8, (speed + distance) * 0.5f, off + new Vector2(12, 790)) ||
                Look(0, speed + distance, off + new Vector2(188, 162)) ||
                Look(-MathHelper.Pi / 8, (speed + distance) * 0.5f, off + new Vector2(188, 162)) ||
                Look(0, speed + distance, off + new Vector2(576, 76)) ||
                Look(InitialSearchSpread, (speed + distance) * 0.5f, off + new Vector2(576, 76)) ||
                Look(InitialSearchSpread, (speed + distance) * 0.5f, off + new Vector2(626, 1084))
            )
            {
                //avoid alteratively
                mAvoid = true;
                mAvoidLeftOrRight = DetermineLeftOrRightAvoid(speed + distance);
                AbortOvershoot();
            }

            // Avoidance is computed first, but without steering thrusters the ship only stops.
            if (!SteeringThrustersAreOnline())
            {
                mFlightPath = AIFlightPath.Stop;
                return;
            }


            if (mFlightPath == AIFlightPath.ToTarget)
            {
                if (mCurrentTarget == null)
                {
                    mFlightPath = AIFlightPath.Hold;
                    return;
                }

                //we are on our way to the target. determine target position 
                //prospectively

                float distanceMoved = (AbsoluteVelocity).Length() * 2;
                if ((RootParentAttachment.AbsolutePosition - mCurrentTarget.AbsolutePosition).Length()
                    - mCurrentTarget.OuterRadius - RootParentAttachment.OuterRadius < distanceMoved)
                {
                    //We are about to collide

                    mFlightPath = AIFlightPath.ToOvershot;


                    //Overshoot past the target, veering off to a random side

                    Vector2 vec = mCurrentTarget.AbsolutePosition - my.AbsolutePosition;
                    float veer = Utility.GetRandomInterval(0, 0.7f);
                    if (Utility.Random.Next_f() > 0.5)
                        vec = Vector2.Transform(vec * 500, Matrix.CreateRotationZ(0.7f + veer));
                    else
                        vec = Vector2.Transform(vec * 500, Matrix.CreateRotationZ(-0.7f - veer));
                    mEgressPosition = (vec + my.AbsolutePosition);

                    mCurrentTargetPosition = mEgressPosition;

                }
                else
                {
                    mCurrentTargetPosition = mCurrentTarget.AbsolutePosition;

                }
            }
            else if (mFlightPath == AIFlightPath.ToOvershot)
            {
                if (mCurrentTarget == null)
                {
                    mFlightPath = AIFlightPath.Hold;
                    return;
                }

                //we are on our way to the destined overshoot position
                Vector2 vec = RootParentAttachment.AbsolutePosition - mCurrentTarget.AbsolutePosition;
                // The overshoot ends by distance from the target, not by reaching mEgressPosition.
                if (vec.Length() > OvershootDistance)
                {
                    //we have arrived at our overshoot waypoint
                    //time to go back to target
                    mFlightPath = AIFlightPath.ToTarget;
                    mCurrentTargetPosition = mCurrentTarget.AbsolutePosition;
                }
                else
                {
                    //otherwise, continue overshooting
                    mCurrentTargetPosition = mEgressPosition;
                }
            }
            else if (mFlightPath == AIFlightPath.ToWaypoint)
            {
                if (mCurrentTarget != null)
                {
                    //we weren't supposed to be going to a waypoint, because we have a target
                    //now our route is in error
                    mFlightPath = AIFlightPath.ToTarget;
                    return;
                }
                else if (mWaypoints.Count > 0)
                {
                    mCurrentTargetPosition = mWaypoints.Peek();
                    if ((my.AbsolutePosition - mCurrentTargetPosition).Length()
                        < WaypointRadius + my.OuterRadius)
                    {
                        //we can call it done on this one
                        mWaypoints.Pop();
                    }
                }
                else
                {
                    //we were going to a waypoint but its not there!?
                    mFlightPath = AIFlightPath.SlowDown;
                    return;
                }

            }
            else if (mFlightPath == AIFlightPath.SlowDown)
            {
                // Flies straight ahead until forward speed drops under 50, then holds.
                if (-my.TotalVelocity.Y < 50)
                {
                    mFlightPath = AIFlightPath.Hold;
                    return;
                }
                mCurrentTargetPosition = my.AbsolutePosition + Utility.AngleToNormalVector(my.AbsoluteAngle) * 10000;
            }
            else
            {
                if (mCurrentTarget != null)
                {
                    mFlightPath = AIFlightPath.ToTarget;
                    return;
                }

                // The ToWaypoint check is always true here, since that state is handled above.
                if (mFlightPath != AIFlightPath.ToWaypoint && mWaypoints.Count > 0)
                {
                    mFlightPath = AIFlightPath.ToWaypoint;
                    return;
                }

                //
                //stop + stay (default)
                //
                if ((mCurrentTarget == null && mWaypoints.Count == 0) 
                    && ForwardThrustersAreOnline())
                    //if we are forward stuck, don't find a new waypoint
                {
                    //look for a new waypoint
                    FindNewWaypoint();
                }
            }
        }

        /// <summary>
        /// Wanders inside the team's carrier flight zone; an invalid zone leaves the ship without a
        /// waypoint.
        /// </summary>
        private void FindNewWaypoint()
        {
            
                Vector2 waypoint = Vector2.Zero;

                Vector2 position = RootParentAttachment.AbsolutePosition;

                Polygon bounds = OwnerPlayer.Team.CarrierFlightZone;
                if (bounds.CheckIsValid())
                {
                    if (bounds.TestPointInside(position))
                    {
                        waypoint = bounds.GetRandomPathInside(position);
                    }
                    else
                    {
                        //we are outside -- collapse back inside the envelope
                        waypoint = bounds.GetRandomPointInside();
                    }

                    GoToWayPoint(waypoint);
                }


                

                
        }
    }
}
