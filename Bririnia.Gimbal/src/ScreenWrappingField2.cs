/*
 * Keeps a pool of debris sprites spread around the camera in a 3×3 grid of equal square zones.
 * Zones 1–3 form the top row and 7–9 the bottom, with 5 around the camera; zone 0 means parked and
 * switched off. Each Update eases the zone size toward the camera's screen radius and reassigns
 * every placed sprite to a zone, or parks it when it leaves the grid. It then trims outer zones
 * above the target count and moves parked sprites to random spots in zones short by more than 20.
 * The centre zone is filled at most once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	/* screen wrapping debris manager,
	 * divides up field into 9 regions and tries to manage the density in such a way as
	 * to keep equal density for each region to the best extent possible
	 */

	public sealed class ScreenWrappingField2
	{
		private const float RadiusMult = 3f;
		/// <summary>
		/// Scales the public density: Density 10 stores 0.00001 per square unit.
		/// </summary>
		private const float DensityAdjuster = 0.000001f;

		private List<MovementDebrisSprite> mObjects;
		private World mWorld;
		private float mTargetDensity;

		private bool mHasBeenScattered;

		public ScreenWrappingField2(World world, float density)
		{
			mObjects = new List<MovementDebrisSprite>();
			// Index 0 counts parked sprites; indices 1–9 count the zones.
			mZoneCounts = new int[10];
			mTempZoneCounts = new int[10];

			mWorld = world;
			mTargetDensity = density * DensityAdjuster;
		}

		/// <summary>
		/// registers a sprite's lifetime with the field. object updating and drawing is handled by the field sprite itself.
		/// </summary>
		public void RegisterObjectInField(MovementDebrisSprite theObject)
		{
			// New sprites join parked in zone 0 and appear only when a later Update places them.
			theObject.On = false;
			theObject.Zone = 0;
			mZoneCounts[0]++;
			mObjects.Add(theObject);
		}



		/// <summary>
		/// set density in terms of objects per display area
		/// </summary>
		public float Density
		{
			get
			{
				return mTargetDensity / DensityAdjuster;
			}
			set
			{
				mTargetDensity = value * DensityAdjuster;
			}
		}

		private float mSelectedScreenRadius = 1024f;

		private int[] mZoneCounts;
		private int[] mTempZoneCounts;
		private int mTargetCount;

		internal void Update(GameTime gameTime)
		{
			Vector2 cameraPos = mWorld.Camera.ApparentPosition;
			float screenRadius = mWorld.Camera.ScreenRadiusInWorldTerms * RadiusMult;

			if (mSelectedScreenRadius > screenRadius * 1.01f)
			{
				// Eases by 1% per update with a ±1% dead band: a target of 1000 with 1024 selected
				// gives about 1013.9 next.
				mSelectedScreenRadius /= 1.01f;
			}
			if (mSelectedScreenRadius < screenRadius / 1.01f)
			{
				mSelectedScreenRadius *= 1.01f;
			}

			// 1. determine zone of each object

			for (int i = 1; i < mZoneCounts.Length; i++)
			{
				mTempZoneCounts[i] = 0;
			}

			

			// With selected radius R, the centre zone spans ±2R and the outer ring reaches ±6R, so
			// every zone is 4R square.
			float screenLeftEdge = cameraPos.X - mSelectedScreenRadius * 2f;
			float screenRightEdge = cameraPos.X + mSelectedScreenRadius * 2f;
			float screenTopEdge = cameraPos.Y - mSelectedScreenRadius * 2f;
			float screenBottomEdge = cameraPos.Y + mSelectedScreenRadius * 2f;

			float realWrapLeftEdge = cameraPos.X - mSelectedScreenRadius * 6f;
			float realWrapRightEdge = cameraPos.X + mSelectedScreenRadius * 6f;
			float realWrapTopEdge = cameraPos.Y - mSelectedScreenRadius * 6f;
			float realWrapBottomEdge = cameraPos.Y + mSelectedScreenRadius * 6f;

			foreach (MovementDebrisSprite obj in mObjects)
			{
				// Parked sprites stay parked here; only BalanceRegion brings them back.
				if (obj.Zone != 0)
				{
					if (
						obj.Physics.Position.X > realWrapLeftEdge &&
						obj.Physics.Position.X < realWrapRightEdge &&
						obj.Physics.Position.Y > realWrapTopEdge &&
						obj.Physics.Position.Y < realWrapBottomEdge
						)
					{
						if (obj.Physics.Position.X < screenLeftEdge)
						{
							if (obj.Physics.Position.Y < screenTopEdge)
							{
								obj.Zone = 1;
								mTempZoneCounts[1]++;
								BalanceItem(obj);
							}
							else if (obj.Physics.Position.Y > screenBottomEdge)
							{
								obj.Zone = 7;
								mTempZoneCounts[7]++;
								BalanceItem(obj);
							}
							else
							{
								obj.Zone = 4;
								mTempZoneCounts[4]++;
								BalanceItem(obj);
							}
						}
						else if (obj.Physics.Position.X > screenRightEdge)
						{
							if (obj.Physics.Position.Y < screenTopEdge)
							{
								obj.Zone = 3;
								mTempZoneCounts[3]++;
								BalanceItem(obj);

							}
							else if (obj.Physics.Position.Y > screenBottomEdge)
							{
								obj.Zone = 9;
								mTempZoneCounts[9]++;
								BalanceItem(obj);
							}
							else
							{
								obj.Zone = 6;
								mTempZoneCounts[6]++;
								BalanceItem(obj);
							}
						}
						else
						{
							if (obj.Physics.Position.Y < screenTopEdge)
							{
								obj.Zone = 2;
								mTempZoneCounts[2]++;
								BalanceItem(obj);
							}
							else if (obj.Physics.Position.Y > screenBottomEdge)
							{
								obj.Zone = 8;
								mTempZoneCounts[8]++;
								BalanceItem(obj);
							}
							else
							{
								// The centre zone is counted but never trimmed.
								obj.Zone = 5;
								mTempZoneCounts[5]++;
							}
						}
					}
					else
					{
						// Leaving the 6R box parks the sprite; zone 0's count is kept running
						// rather than recomputed each update.
						obj.Zone = 0;
						mZoneCounts[0]++;
						obj.On = false;
					}
				}
			}

			for (int i = 1; i < mZoneCounts.Length; i++)
			{
				mZoneCounts[i] = mTempZoneCounts[i];
			}

			CalcTargetCount();
			BalanceRegion(1, realWrapLeftEdge, screenLeftEdge, realWrapTopEdge, screenTopEdge);
			BalanceRegion(2, screenLeftEdge, screenRightEdge, realWrapTopEdge, screenTopEdge);
			BalanceRegion(3, screenRightEdge, realWrapRightEdge, realWrapTopEdge, screenTopEdge);
			BalanceRegion(4, realWrapLeftEdge, screenLeftEdge, screenTopEdge, screenBottomEdge);
			BalanceRegion(5, screenLeftEdge, screenRightEdge, screenTopEdge, screenBottomEdge);
			BalanceRegion(6, screenRightEdge, realWrapRightEdge, screenTopEdge, screenBottomEdge);
			BalanceRegion(7, realWrapLeftEdge, screenLeftEdge, screenBottomEdge, realWrapBottomEdge);
			BalanceRegion(8, screenLeftEdge, screenRightEdge, screenBottomEdge, realWrapBottomEdge);
			BalanceRegion(9, screenRightEdge, realWrapRightEdge, screenBottomEdge, realWrapBottomEdge);
		}

		private void CalcTargetCount()
		{
			// Example: R = 1000 and Density 10 give 16,000,000 × 0.00001 = 160, which is then
			// capped at a ninth of the pool, so 900 sprites allow 100 per zone.
			float zoneArea = (4f * mSelectedScreenRadius) * (4f * mSelectedScreenRadius);
			mTargetCount = (int)(zoneArea * mTargetDensity);
			if (mTargetCount > mObjects.Count / 9)
			{
				mTargetCount = mObjects.Count / 9;
			}
		}

		private void BalanceItem(MovementDebrisSprite item)
		{
					
			// Compares against the zone's count from the previous update, since mZoneCounts is
			// refreshed only after the loop; each parked sprite lowers that count, which bounds
			// how many are parked in one pass.
			if (mZoneCounts[item.Zone] > mTargetCount)
			{
				mZoneCounts[item.Zone]--;
				item.Zone = 0;
				item.On = false;
				mZoneCounts[item.Zone]++;
			}
		}

		private void BalanceRegion(int zone, float left, float right, float top, float bottom)
		{
			int count = mTargetCount - mZoneCounts[zone];

			// The centre is seeded once: the first positive deficit sets the flag, even one too
			// small to place anything, and later updates skip zone 5 entirely.
			if (zone == 5)
			{
				if (mHasBeenScattered)
				{
					return;
				}
				else if (count > 0)
				{
					mHasBeenScattered = true;
				}
			}

			// Refills only when more than 20 are missing, then moves up to the whole deficit,
			// taking parked sprites in list order until none remain.
			if (count > 20)
			{
				for (int i = 0; count > 0 && mZoneCounts[0] > 0 && i < mObjects.Count; i++)
				{
					MovementDebrisSprite obj = mObjects[i];
					if (obj.Zone == 0)
					{
						mZoneCounts[obj.Zone]--;
						obj.Zone = zone;
						obj.On = true;
						obj.Physics.Position = new Vector2(Utility.Random.Next_f(left, right), Utility.Random.Next_f(top, bottom));
						mZoneCounts[obj.Zone]++;
						count--;
					}
				}
			}
		}

	}
}
