/*
 * Estimates where to aim a projectile at a moving target. It samples future times and keeps the
 * predicted target position whose projectile flight time best matches that time.
 */
using System;

using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    internal class DeadReckoing
    {
        public static Vector2 CalculateTrajectory( Vector2 sourcePos, Vector2 sourceVel, Vector2 targetPos, Vector2 targetVel,
            float projectileSpeed, float projectileMaxRange, float maxPredictDuration, int numIterations )
        {
            // Starting the best error at maxPredictDuration means a sample must beat it to be
            // kept. If none does, or numIterations is zero so the loop never runs, the unchanged
            // targetPos is returned.
            float bestError = maxPredictDuration;
            Vector2 bestPos = targetPos;
            float timeStep = maxPredictDuration / numIterations;
            for ( int step = 0; step < numIterations; step++ )
            {
                float predictTime = step * timeStep;
                // Positions are predicted from the relative velocity. Example: a target 3000 units
                // ahead receding at 1000/s with a projectile speed of 4000; at predictTime 1 the
                // point is 4000 away, so flight time is 1 and the error is 0.
                Vector2 predictedPos = targetPos + ( targetVel - sourceVel ) * predictTime;
                float distance = ( sourcePos - predictedPos ).Length();
                float flightTime = distance / projectileSpeed;
                float error = Math.Abs( flightTime - predictTime );
                if ( error < bestError && distance < projectileMaxRange )
                {
                    bestError = error;
                    bestPos = predictedPos;
                }
            }
            return bestPos;
        }
    }
}
