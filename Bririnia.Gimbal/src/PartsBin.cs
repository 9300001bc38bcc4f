/*
 * Shows a designer's bin of ship parts as a grid of tablets, five per row and two rows visible,
 * grouped by a category chosen in a selector. RefreshListing fills parallel lists of part types,
 * textures, grey textures, thumbnail bounds and static data for the current category. Draw and
 * DoInput index all of these lists by the same tablet index. Update turns the scroll bar's
 * progress into the first visible row, and Draw records the screen origin that the input hit tests
 * use. DoInput runs a hover, press and drag sequence that raises selection and drag-grab events,
 * and parts above the player's rank are drawn grey and cannot be grabbed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Reflection;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
	public sealed class PartsBin : IGUIControl
	{

		private const int DragThreshold = 5;
		private const int RowSize = 5;
		private const int MaxRows = 2;
		/// <summary>
		/// A tablet is a 72-pixel square, and tablets sit 84 pixels apart, leaving a 12-pixel gap.
		/// </summary>
		const int TabletSize = 72;
		const int TabletSpacing = 84;

		bool mReadyForInput = false;
		/// <summary>
		/// Screen-space top-left of the bin, set by Draw each frame and used by PositionForTablet
		/// and the scroll-wheel hit test.
		/// </summary>
		Vector2 mOrigin;
		private Vector2 mPosition;
		Vector2 mDimensions;
		MouseState mLastMouseState;

		Selector mCategorySelector;

		ScrollBarVert mScrollBar;
		Texture2D mPartTabletTexture;
		Texture2D mPartTabletSelectedTexture;
		Texture2D mStarsTexture;
		StretchyBox mTestBox;

		PartsCategories mCurrentCategory;
		List<Type> mCurrentPartsList;
		List<Texture2D> mCurrentPartsTextures;
		List<Texture2D> mCurrentPartsGreyTextures;
		List<RectangleBounds> mCurrentPartsTextureBounds;
		List<ComponentStaticData> mCurrentPartsStaticData;

		/// <summary>
		/// First visible row of tablets, derived from the scroll bar in Update.
		/// </summary>
		int mRowWindowStart;

		int mSelectedIndex;
		bool mHaveSelection;
		/// <summary>
		/// Set when the left button goes down on a grabbable tablet. It arms a drag that starts
		/// only after the mouse moves past DragThreshold.
		/// </summary>
		bool mCaughtDownClickOnComponent;
		Vector2 mClickDownSpot;
		int mGrabbedIndex;
		bool mIsDragging;

		private event BasicEventCallback mOnSelectedEvent = null;
		private event BasicEventCallback mOnUnselectedEvent = null;
		private event BasicEventCallback mOnDragGrabEvent = null;
		private event BasicEventCallback mOnDragReleaseEvent = null;

		public event BasicEventCallback OnSelectedEvent
		{
			add	{mOnSelectedEvent += value;}
			remove{mOnSelectedEvent -= value;}
		}

		public event BasicEventCallback OnUnselectedEvent
		{
			add	{mOnUnselectedEvent += value;}
			remove{mOnUnselectedEvent -= value;}
		}

		public event BasicEventCallback OnDragGrabEvent
		{
			add	{mOnDragGrabEvent += value;}
			remove{mOnDragGrabEvent -= value;}
		}

		public event BasicEventCallback OnDragReleaseEvent
		{
			add	{mOnDragReleaseEvent += value;}
			remove{mOnDragReleaseEvent -= value;}
		}

		PlayerRank mPlayerRank;

		#region Constructor

		public PartsBin(Vector2 pos)
		{
			mPosition = Utility.Snap(pos);
			mDimensions = new Vector2(469, 207);
			mScrollBar = new ScrollBarVert(new Vector2(452, 104), 168);

			mCategorySelector = new Selector(new Vector2(34, 74), 180);

			// The rank is read once here from the client's money. Parts whose RequiredRank is
			// above it are drawn grey and cannot be grabbed.
			mPlayerRank = GameLogicHandler.GetRank(GimbalGameManager.ClientOptions.Money);

			mPartTabletTexture = Utility.LoadTexture("designer_bin_tablet");
			mPartTabletSelectedTexture = Utility.LoadTexture("designer_bin_tablet_selected");
			mStarsTexture = Utility.LoadTexture("stars_scoreboard");

			// Pre-load all textures from the parts bin.
			foreach(PartsCategories cat in Enum.GetValues(typeof(PartsCategories)))
			{
				mCurrentCategory = cat;
				RefreshListing();
			}

			foreach(PartsCategories cat in Enum.GetValues(typeof(PartsCategories)))
			{
				mCategorySelector.AddSelectionEntry( new SelectionEntry(cat.ToString(), cat) );
			}
			mCategorySelector.OnChange += new BasicEventCallback(CategorySelectorCallback);

			mCategorySelector.Select(0);

			mTestBox = new StretchyBox("white_box");
			mTestBox.LoadContent();
		}

		#endregion

		#region Non-interface properties

		public Vector2 Position
		{
			get {return mPosition;}
		}

		#endregion
		#region Internal IGUIControl Methods

		internal void SelectCategory(int i)
		{
			mCategorySelector.Select(i);
			// Reads the category back from the chosen entry's payload. That payload is the enum
			// value stored when the entries were added.
			mCurrentCategory = (PartsCategories)mCategorySelector.Entries[i].Payload;
			RefreshListing();
		}

		#endregion

		#region Misc

		private void RefreshListing()
		{
			// The selection and scroll position are reset because indices and row counts from the
			// previous category no longer apply.
			mSelectedIndex = 0;
			mHaveSelection = false;
			mScrollBar.Progress = 0.0f;

			
			mCurrentPartsList = GetTypesForCategory(mCurrentCategory);
			mCurrentPartsTextures = new List<Texture2D>();
			mCurrentPartsGreyTextures = new List<Texture2D>();
			mCurrentPartsTextureBounds = new List<RectangleBounds>();
			mCurrentPartsStaticData = new List<ComponentStaticData>();
			Assembly curAssem = System.Reflection.Assembly.GetExecutingAssembly();
			foreach(Type curType in mCurrentPartsList )
			{
				try
				{
				
				// Each part is made by reflection from its type's full name through this assembly.
				// Any failure while creating or loading a part is swallowed, and that part is
				// skipped.
				Component curComp = (Component)curAssem.CreateInstance(curType.FullName);
				if (curComp.StaticData.BaseTexture == null)
				{

					Texture2D texture = Utility.LoadTexture("designer_bin_software");
					mCurrentPartsTextures.Add( texture );
					mCurrentPartsGreyTextures.Add( Utility.GenerateBWImage2( texture ) );
					// Parts without a base texture get the shared software image. They use fixed
					// bounds centred on zero and shifted by (13, 18).
					RectangleBounds rb = new RectangleBounds(-13, 13, -18, 18);
					rb = rb.Translate(new Vector2(13, 18));
					mCurrentPartsTextureBounds.Add( rb );
				}
				// Must add Component after Texture, because Texture is almost guaranteed to succeed.
				else if (curComp is MineLayer)
				{
					// Launchers are shown with the texture of the projectile they fire, not their
					// own.
					AddTextureForComponent(new Mine());
				}
				else if (curComp is FinBombLauncher)
				{
					AddTextureForComponent(new FinBomb());
				}
				else if (curComp is LightMissileLauncher)
				{
					AddTextureForComponent(new LightMissile());
				}
				else if (curComp is LRMissileLauncher)
				{
					AddTextureForComponent(new LRMissile());
				}
				else if (curComp is TorpedoLauncher)
				{
					AddTextureForComponent(new Torpedo());
				}
				else if (curComp is BisonLauncher)
				{
					AddTextureForComponent(new Bison());
				}
				else if (curComp is FlakGun)
				{
					AddTextureForComponent(Utility.LoadTexture("flak_gun_editor"));
				}
				else
				{
					AddTextureForComponent(curComp);
				}
				// Static data is added last, so a part that throws earlier adds none.
				mCurrentPartsStaticData.Add(curComp.StaticData);
				}
				catch(Exception)
				{
				}
			}

		}

		void AddTextureForComponent(Component comp)
		{
			Texture2D texture = comp.StaticData.BaseTexture;
			mCurrentPartsTextures.Add( texture );
			mCurrentPartsGreyTextures.Add( Utility.GenerateBWImage2( texture ) );
			// The inner bounds are shifted by the image centre of mass. Draw then centres the
			// thumbnail on these bounds.
			RectangleBounds rb = comp.StaticData.InnerBoundingRectangle;
			rb = rb.Translate(comp.StaticData.OriginalPhysics.ImageCenterOfMass);
			mCurrentPartsTextureBounds.Add( rb );
		}

		void AddTextureForComponent(Texture2D texture)
		{
			mCurrentPartsTextures.Add( texture );
			mCurrentPartsGreyTextures.Add( Utility.GenerateBWImage2( texture ) );
			// Bounds for a bare texture are built from half its width and height.
			RectangleBounds rb = new RectangleBounds(texture.Width / 2.0f, texture.Width / 2.0f, texture.Height / 2.0f, texture.Height / 2.0f);
			mCurrentPartsTextureBounds.Add( rb );
		}

		/// <summary>
		/// Fits the larger side of the bounds into TabletSize - 18 = 54 pixels. A 108-pixel-wide
		/// part gets 0.5. A 30-pixel part would get 1.8, which is clamped to 1.2 so small parts are
		/// not blown up.
		/// </summary>
		private static float CalcScaleForThumbnail(RectangleBounds rectangleBounds)
		{
			float widestDimension = 0;

			if (rectangleBounds.Height > rectangleBounds.Width)
			{
				widestDimension = rectangleBounds.Height;
			}
			else
			{
				widestDimension = rectangleBounds.Width;
			}

			float scale = (float)(TabletSize - 18) / widestDimension;
			return MathHelper.Clamp(scale, 0.0f, 1.2f);
		}

		#endregion

		#region Callbacks


		public void CategorySelectorCallback(object sender, EventArgs e)
		{
			SelectorEventArgs s = e as SelectorEventArgs;
			// After the rebuild, listeners are told that the first part of the new category is
			// selected.
			mCurrentCategory = (PartsCategories)s.Entry.Payload;
			RefreshListing();
			if (mOnSelectedEvent != null)
				mOnSelectedEvent( this, new PartsBinSelectedEventArgs(TweakStaticData( mCurrentPartsStaticData[0] )) );
		}

		#endregion



		#region By-category listing



		/// <summary>
		/// Builds a new list on each call. Its order is the order of tablets in the grid, row by
		/// row, and the index every parallel list uses. A category not handled by the switch gives
		/// an empty list.
		/// </summary>
		public static List<Type> GetTypesForCategory(PartsCategories cat)
		{
			List<Type> ret = new List<Type>();

			switch(cat)
			{
				case PartsCategories.Aero:
				{
					ret.Add(typeof(Parts.Fin));
					ret.Add(typeof(Parts.Rudder));
					ret.Add(typeof(Parts.LargeFin));
					ret.Add(typeof(Parts.AirBrake));
					break;
				}
				case PartsCategories.Armor:
				{
					ret.Add(typeof(Parts.Armor2Left));
					ret.Add(typeof(Parts.Armor2Right));
					ret.Add(typeof(Parts.Armor3Left));
					ret.Add(typeof(Parts.Armor3Right));
					break;
				}
				case PartsCategories.Propulsion:
				{
					ret.Add(typeof(Parts.LightThruster));
					ret.Add(typeof(Parts.ManueveringThruster));
					ret.Add(typeof(Parts.MediumThruster));
					ret.Add(typeof(Parts.HeavyThruster));
					ret.Add(typeof(Parts.RamJet));
					ret.Add(typeof(Parts.AdvancedManueveringThruster));
					ret.Add(typeof(Parts.ReactionWheel));
					ret.Add(typeof(Parts.RocketMotor));
					break;
				}
				case PartsCategories.Turrets:
				{
					ret.Add(typeof(Parts.SmallTurretMount));
					ret.Add(typeof(Parts.MediumTurretMount));
					ret.Add(typeof(Parts.HeavyTurretMount));
					break;
				}
				case PartsCategories.Magazines:
				{
					ret.Add(typeof(Parts.BulletMagazine));
					ret.Add(typeof(Parts.ShellMagazine));
					ret.Add(typeof(Parts.EnergyMagazine));
					break;
				}
				case PartsCategories.Airframes:
				{
					ret.Add(typeof(Parts.AirStabber));
					ret.Add(typeof(Parts.Hombre));
					ret.Add(typeof(Parts.Bullfrog));
					ret.Add(typeof(Parts.Farer));
					ret.Add(typeof(Parts.Damselfly));
					ret.Add(typeof(Parts.Louse));
					ret.Add(typeof(Parts.Springtail));
					ret.Add(typeof(Parts.Beast));
					ret.Add(typeof(Parts.Centaur));
					ret.Add(typeof(Parts.Spoke));
					ret.Add(typeof(Parts.Druid));
					ret.Add(typeof(Parts.Mythos));
					ret.Add(typeof(Parts.Deacon));
					ret.Add(typeof(Parts.Sceptre));
					break;
				}
				case PartsCategories.Sensors:
				{
					ret.Add(typeof(Parts.BasicRadar));
					ret.Add(typeof(Parts.GoodRadar));
					ret.Add(typeof(Parts.AWACSRadar));
					break;
				}
				case PartsCategories.Software:
				{
					ret.Add(typeof(Parts.SpinController));
					ret.Add(typeof(Parts.SequentialFire));
					ret.Add(typeof(Parts.TurretSlaver));
					ret.Add(typeof(Parts.GimbalMouseController));
					ret.Add(typeof(Parts.GunAimAssist));
					ret.Add(typeof(Parts.PointDefenseController));
					ret.Add(typeof(Parts.GimbalTargetController));
					break;
				}
				case PartsCategories.Weapons:
				{
					ret.Add(typeof(Parts.SimpleSight));
					ret.Add(typeof(Parts.Auto38mm));
					ret.Add(typeof(Parts.TwinGun));
					ret.Add(typeof(Parts.FlareLauncher));
					ret.Add(typeof(Parts.Cannon50mm));
					ret.Add(typeof(Parts.ShredderAAA));
					ret.Add(typeof(Parts.LightMissileLauncher));
					ret.Add(typeof(Parts.LightLaserGun));
					ret.Add(typeof(Parts.FlakGun));
					ret.Add(typeof(Parts.FinBombLauncher));
					ret.Add(typeof(Parts.Railgun));
					ret.Add(typeof(Parts.Cannon120mm));
					ret.Add(typeof(Parts.LRMissileLauncher));
					ret.Add(typeof(Parts.PacketCannon));
					ret.Add(typeof(Parts.HeavyLaserGun));
					ret.Add(typeof(Parts.MiniGun));
					ret.Add(typeof(Parts.TorpedoLauncher));
					ret.Add(typeof(Parts.MineLayer));
					ret.Add(typeof(Parts.BombPack));
					ret.Add(typeof(Parts.BisonLauncher));

					break;
				}
				case PartsCategories.Structure:
				{
					ret.Add(typeof(Parts.Girder1));
					ret.Add(typeof(Parts.Platform2));
					ret.Add(typeof(Parts.Platform3));
					ret.Add(typeof(Parts.Girder2));
					ret.Add(typeof(Parts.Platform1));
					ret.Add(typeof(Parts.Platform5));
					ret.Add(typeof(Parts.Platform6));
					ret.Add(typeof(Parts.Truss1));
					ret.Add(typeof(Parts.Truss2));
					ret.Add(typeof(Parts.Platform4));
					ret.Add(typeof(Parts.Platform7));
					ret.Add(typeof(Parts.StubWing1Left));
					ret.Add(typeof(Parts.StubWing1Right));
					ret.Add(typeof(Parts.Wing1Left));
					ret.Add(typeof(Parts.Wing1Right));
					ret.Add(typeof(Parts.PlatformLargeLeft));
					ret.Add(typeof(Parts.PlatformLargeRight));
					ret.Add(typeof(Parts.HoodOrnament));
					break;
				}
			}
			return ret;
		}

		
		
		#endregion



		#region Two Steps of Tablet Rendering
		
		int WindowStart
		{
			get
			{ 
				// Index of the first visible part: with mRowWindowStart = 1, it is 5.
				return RowSize * mRowWindowStart;
			}
		}
		
		int WindowEnd
		{
			get
			{
				// This equals RowSize * (mRowWindowStart + MaxRows), one past the last part in the
				// visible rows, capped at the list size. Example: Structure has 18 parts, and at
				// row 2 this gives 20, clamped to 18.
				int rowWindowEnd = RowSize * ((mRowWindowStart + MaxRows) - 1) + RowSize;
				if (rowWindowEnd > mCurrentPartsList.Count)
					rowWindowEnd = mCurrentPartsList.Count;
				return rowWindowEnd;
			}
		}
		
		/// <summary>
		/// Position of tablet i relative to the first visible one, offset from mOrigin. With
		/// WindowStart 5, i = 7 is local index 2: row 0, column 2, x offset 168.
		/// </summary>
		Vector2 PositionForTablet(int i)
		{
			Vector2 result = new Vector2(3, -29) + mOrigin;
			i -= WindowStart;
			int row = i / RowSize;
			int col = i % RowSize;
			return result + new Vector2(col * TabletSpacing, row * TabletSpacing);
		}
		
		void DoInputForTablet( int i, MouseState mouseState)
		{
			Vector2 pos = PositionForTablet(i);

			// The hit area reaches 6 pixels past each tablet edge, making an 84-pixel square equal
			// to TabletSpacing, so neighbouring hot areas meet with no dead gap.
			float hotRectBorder = 12;
			if (!Utility.RectangleTest(
				pos + mPosition - new Vector2(hotRectBorder / 2.0f, hotRectBorder / 2.0f),
				new Vector2(TabletSize + hotRectBorder, TabletSize + hotRectBorder),
				new Vector2( mouseState.X, mouseState.Y ) ))
				return;

			mSelectedIndex = i;
			mHaveSelection = true;

			// Hovering without pressing selects the part and tells listeners. Pressing only
			// records where the grab started, and only if the player's rank allows the part.
			if (mouseState.LeftButton != ButtonState.Pressed)
			{
				if (mOnSelectedEvent != null)
				{
					mOnSelectedEvent( this, new PartsBinSelectedEventArgs(TweakStaticData( mCurrentPartsStaticData[i] )) );
					GimbalGameManager.ScreenManager.MouseCursorImage = MouseCursorImage.Grabber;
				}
			}
			else
			{
				if (mCurrentPartsStaticData[i].RequiredRank <= mPlayerRank)
				{
					mClickDownSpot = new Vector2(mouseState.X, mouseState.Y);
					mGrabbedIndex = i;
					mCaughtDownClickOnComponent = true;
				}
			}
		}

		#endregion


		ComponentStaticData TweakStaticData(ComponentStaticData data)
		{
			// Returns the data as given, so listeners receive the same instance held in
			// mCurrentPartsStaticData.
			return data;
		}

		internal bool TestHovering(Vector2 screenUpperLeftCorner, Vector2 mouseScreenPos)
		{
			return Utility.RectangleTest(screenUpperLeftCorner + mPosition, mDimensions, mouseScreenPos);
		}
		

		#region Interface methods

		public bool WantsToHogInput
		{
			get
			{
				return false;
			}
		}

		public bool Hovering
		{
			get
			{
				return false;
			}
		}

		public bool Hide
		{
			get;
			set;
		}

		public bool GreyOut
		{
			get;
			set;
		}


	
		/// <summary>
		/// Input is ignored until a frame with no keys or buttons down, so a press carried over
		/// from an earlier screen does nothing. The scroll bar and category selector then handle
		/// input first, and if either consumes it, this returns true. Otherwise the method returns
		/// false even after handling tablets.
		/// </summary>
		public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			if (mReadyForInput && !Hide )
			{
				Vector2 mousePos = new Vector2( mouseState.X, mouseState.Y );
				
				if (mScrollBar.DoInput(gameTime, keyboardState, bririniaPadState, mouseState))
					return true;
				if (mCategorySelector.DoInput(gameTime, keyboardState, bririniaPadState, mouseState))
					return true;
				
				if (!mIsDragging)
				{
					if (!mCaughtDownClickOnComponent)
					{
						bool hadSelection = mHaveSelection;
						// The selection is cleared each frame and set again only by a tablet under
						// the mouse. So moving off all tablets ends the selection and raises the
						// unselected event once.
						mHaveSelection = false;
						
						int endIndex = WindowEnd;
						for( int i = WindowStart; i < endIndex; i++ )
							DoInputForTablet(i, mouseState);
						
						if (hadSelection && !mHaveSelection)
						{
							if (mOnUnselectedEvent != null)
							{
								mOnUnselectedEvent( this, null);
								GimbalGameManager.ScreenManager.MouseCursorImage = MouseCursorImage.Pointer;
							}
						}
					}
					else if (mCaughtDownClickOnComponent)
					{
						// A drag begins only once the mouse has moved more than 5 pixels from the
						// press point. Then the grabbed part's type is sent to the drag-grab
						// listeners.
						if ((mClickDownSpot - new Vector2(mouseState.X, mouseState.Y)).Length() > DragThreshold)
						{
							mIsDragging = true;
							mCaughtDownClickOnComponent = false;
							mOnDragGrabEvent( this, new PartsBinDragGrabEventArgs(mCurrentPartsList[mGrabbedIndex]) );
						}
					}
				}
				else if (mouseState.LeftButton != ButtonState.Pressed)
				{
					// Releasing the button ends a drag, and tablet hover handling resumes on the
					// next frame.
					mIsDragging = false;
				}
				
				
				
				// A press released before moving past the threshold is dropped and does not become
				// a drag.
				if (mCaughtDownClickOnComponent && mouseState.LeftButton != ButtonState.Pressed)
					mCaughtDownClickOnComponent = false;
			
				if (!mIsDragging && Utility.PointIsInRect( mousePos, mOrigin, mDimensions ))
				{
					if (mouseState.ScrollWheelValue > mLastMouseState.ScrollWheelValue)
					{
						// Each 120 units of wheel change is one scroll-bar step. A change of 240
						// steps twice, and changes under 120 are ignored.
						int steps = (mouseState.ScrollWheelValue - mLastMouseState.ScrollWheelValue) / 120;
						
						for (int i = 0; i < steps; ++i)
							mScrollBar.StepUp();
					}
					else if (mouseState.ScrollWheelValue < mLastMouseState.ScrollWheelValue)
					{
						int steps = (mLastMouseState.ScrollWheelValue - mouseState.ScrollWheelValue) / 120;
						
						for (int i = 0; i < steps; ++i)
							mScrollBar.StepDown();
					}					
				}
				
				mLastMouseState = mouseState;
				
				return false;
			}
			else
			{
				mLastMouseState = mouseState;
				if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
					mReadyForInput = true;

				return false;
			}
		}

		public void Update(GameTime gameTime)
		{
			mScrollBar.Update(gameTime);
			mCategorySelector.Update(gameTime);

			// One step per row after the first: 20 parts give (20 - 1) / 5 = 3 steps. With two
			// rows per page, the bar is greyed when there is at most one step.
			mScrollBar.NumSteps = ((mCurrentPartsList.Count - 1) / RowSize);
			mScrollBar.StepsPerPage = 2;
			mScrollBar.GreyOut = mScrollBar.NumSteps > 1 ? false : true;
			// The 0.001 keeps full progress inside the last step. With 3 steps, progress 1.0 gives
			// 2.997, truncated to row 2, which shows parts 10 to 19. Progress 0 gives -0.003,
			// which the cast truncates to 0.
			mRowWindowStart = (int)((mScrollBar.Progress - 0.001f) * mScrollBar.NumSteps);
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
		{
			// The origin is set before the Hide check, so hit tests keep current positions even
			// while the bin is hidden.
			mOrigin = upperLeftCorner + mPosition;

			if (Hide)
				return;

			mScrollBar.Draw(gameTime, spriteBatch, upperLeftCorner);
			mCategorySelector.Draw(gameTime, spriteBatch, upperLeftCorner);

			int endIndex = WindowEnd;
			for( int i = WindowStart; i < endIndex; i++ )
			{
				Type type = mCurrentPartsList[i];
				bool grey = mCurrentPartsStaticData[i].RequiredRank > mPlayerRank;
				if (grey)
				{
					Color buttonColor = new Color(128, 128, 128, 128);
					spriteBatch.Draw( mPartTabletTexture, mPosition + PositionForTablet(i), null, buttonColor);
				}
				else
				{
					spriteBatch.Draw( mPartTabletTexture, mPosition + PositionForTablet(i), null, Color.White);
				}

				Vector2 thumbnailOrigin = -mCurrentPartsTextureBounds[i].CenterPosition;

				float scale = CalcScaleForThumbnail(mCurrentPartsTextureBounds[i]);

				if (grey)
				{
					Color color = new Color(255, 255, 255, 150);
					// Adding (36, 36), half of TabletSize, places the thumbnail at the tablet's
					// centre. Grey parts are drawn semi-transparent with a dimmed rank star
					// showing the rank they need.
					spriteBatch.Draw(mCurrentPartsGreyTextures[i], mPosition + PositionForTablet(i) + new Vector2(36, 36), null, color, 0.0f, thumbnailOrigin, scale, SpriteEffects.None, 0.0f);

					Vector2 pos = new Vector2(1, 2);
					Color starColor = new Color(255, 255, 255, 120);
					spriteBatch.Draw(Player.GetRankStarTexture(mCurrentPartsStaticData[i].RequiredRank), mPosition + PositionForTablet(i) + pos, null, starColor, 0.0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0.0f);
				}
				else
				{
					spriteBatch.Draw(mCurrentPartsTextures[i], mPosition + PositionForTablet(i) + new Vector2(36, 36), null, Color.White, 0.0f, thumbnailOrigin, scale, SpriteEffects.None, 0.0f);
				}

				if (mHaveSelection && i == mSelectedIndex)
					spriteBatch.Draw( mPartTabletSelectedTexture, mPosition + PositionForTablet(i) - new Vector2(9, 9), Color.White);
			}
		}

		#endregion

		public static bool IsFuselage( Component testComponent )
		{
			// Uses an exact type match against a freshly built list, so a subclass of a listed
			// part is not counted.
			return GetTypesForCategory( PartsCategories.Airframes ).Contains(testComponent.GetType());
		}
		public static bool IsSoftware( Component testComponent )
		{
			return GetTypesForCategory( PartsCategories.Software ).Contains(testComponent.GetType());
		}

		public static bool IsWeapon( Component testComponent )
		{
			return GetTypesForCategory( PartsCategories.Weapons ).Contains(testComponent.GetType());
		}

		public static bool IsType( PartsCategories cat, Component testComponent )
		{
			return GetTypesForCategory( cat ).Contains(testComponent.GetType());
		}
	}

	public sealed class PartsBinDragGrabEventArgs : EventArgs
	{
		/// <summary>
		/// Type of the part the drag started from, taken from the current listing.
		/// </summary>
		public readonly Type GrabbedType;

		public PartsBinDragGrabEventArgs(Type grabbedType)
		{
			GrabbedType = grabbedType;
		}
	}
	public sealed class PartsBinDragReleaseEventArgs : EventArgs
	{
		public readonly Vector2 ScreenPosition;

		public PartsBinDragReleaseEventArgs(Vector2 screenPosition)
		{
			ScreenPosition = screenPosition;
		}
	}
	public sealed class PartsBinSelectedEventArgs : EventArgs
	{
		/// <summary>
		/// Static data of the selected part, as passed through TweakStaticData.
		/// </summary>
		public readonly ComponentStaticData Data;

		public PartsBinSelectedEventArgs(ComponentStaticData data)
		{
			Data = data;
		}
	}
}
