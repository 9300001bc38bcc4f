/*
 * Holds one chat line with its sender, type and text, and drives its on-screen fade. The creation
 * time is stamped from Utility.TempGameTime, and each Update compares game time to it. Alpha eases
 * in over a quarter of FadeDuration and holds until Chat.DefaultNaturalLifespan has passed. It
 * then eases out over FadeDuration, after which the message is flagged dead. Color and SourceColor
 * apply that alpha, and ForceFadeOut moves the stamp so the fade-out starts at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Chat message data structure
	/// </summary>
	public sealed class ChatMessage
	{
		/// <summary>
		/// Seconds for the fade-out; the fade-in uses a quarter of this, 0.25s at the default of 1.
		/// </summary>
		public static float FadeDuration = 1f; //how long to fade for once we start

		//stored:
		private string mText;
		private MessageType mMessageType;
		private Player mSourcePlayer;
		private Team mSourceTeam;
		private Color mColor = Color.White;

		//runtime:
		private bool mIsFading;
		private bool mIsDead;
		private float mFadeAlpha;
		private float mFadeProgress;
		/// <summary>
		/// When set, alpha stays 1 during the fade-in phase, though FadeProgress still ramps.
		/// </summary>
		private bool mNoFadeIn;

		//added to be compatible with Textbox:
		private float mTimeStamp; //when did we appear?

		public ChatMessage(Player sourcePlayer, string text, MessageType type) {
			mSourcePlayer = sourcePlayer;
			mMessageType = type;
			mText = text;
			mTimeStamp = (float)(Utility.TempGameTime.TotalGameTime.TotalSeconds);
		}

		public ChatMessage(Player sourcePlayer, string text, MessageType type, bool noFadeIn) {
			mSourcePlayer = sourcePlayer;
			mMessageType = type;
			mText = text;
			mTimeStamp = (float)(Utility.TempGameTime.TotalGameTime.TotalSeconds);
			mNoFadeIn = noFadeIn;
		}

		public bool IsDead {
			get { return mIsDead; }
		}

		public Team SourceTeam {
			get { return mSourceTeam; }
			set { mSourceTeam = value; }
		}

		public void Update(GameTime gameTime) {
			//run fade if we're fading out
			if (!mIsFading) {
				//must be quick fade-in
				mFadeProgress = MathHelper.Clamp((float)(gameTime.TotalGameTime.TotalSeconds - TimeStamp)/(ChatMessage.FadeDuration/4f),0f,1f);
				mFadeProgress = MathHelper.Hermite(0f,0f,1f,0f,mFadeProgress);
				if (mNoFadeIn) {
					mFadeAlpha = 1f;
				} else {
					mFadeAlpha = mFadeProgress;
				}

				//see if we're going to fade
				mIsFading = (gameTime.TotalGameTime.TotalSeconds > TimeStamp + Chat.DefaultNaturalLifespan);
				return;
			} else {
				//must be slow random fade-out
				mFadeProgress = 1f - (float)((gameTime.TotalGameTime.TotalSeconds - TimeStamp) - Chat.DefaultNaturalLifespan)/FadeDuration;
				mFadeProgress = MathHelper.Hermite(0f,0f,1f,0f,mFadeProgress);
				mFadeAlpha = mFadeProgress;

				// Set only after the whole fade-out has run.
				mIsDead = gameTime.TotalGameTime.TotalSeconds > TimeStamp + Chat.DefaultNaturalLifespan + FadeDuration;
				return;
			}
		}

		//properties
		public Color Color {
			get { return Utility.MultiplyAlpha(mColor, mFadeAlpha); }
		}

		public float FadeAlpha {
			get { return mFadeAlpha; }
		}

		public float FadeProgress {
			get { return mFadeProgress; }
		}

		public bool IsFadingOut {
			get { return mIsFading; }
		}

		public Color SourceColor {
			// Admin messages use white; otherwise the sender player's team HUD color, else
			// SourceTeam's, else the stored color, each with the current fade alpha.
			get {
				if (MessageType == MessageType.AdminChat) {
					return Utility.MultiplyAlpha(Color.White, mFadeAlpha);
				} else {
					if (mSourcePlayer != null) {
						return Utility.MultiplyAlpha(mSourcePlayer.Team.GetColor(TeamColorType.HUDColor),mFadeAlpha);
					} else {
						if (mSourceTeam != null) {
							return Utility.MultiplyAlpha(mSourceTeam.GetColor(TeamColorType.HUDColor), mFadeAlpha);
						}
					}
				}
				return Utility.MultiplyAlpha(mColor, mFadeAlpha);
			}
		}

		public string SourceName {
			get {
				if (MessageType == MessageType.AdminChat) {
					return "Admin";
				} else {
					if (mSourcePlayer != null) {
						if (MessageType == MessageType.TeamChat) {
							return (mSourcePlayer.Name + " (Team)");
						} else {
							return mSourcePlayer.Name;
						}
					}
				}
				return ""; //shouldn't happen
			}
		}

		public string Text {
			get { return mText; }
			set { mText = value; }
		}

		//added to be compatible with Textbox
		public float TimeStamp {
			get { return mTimeStamp; }
			set { mTimeStamp = value; }
		}

		public MessageType MessageType {
			get { return mMessageType; }
			set { mMessageType = value; }
		}

		public Player SourcePlayer {
			get { return mSourcePlayer; }
			set { mSourcePlayer = value; }
		}

		internal void ForceFadeOut(GameTime gameTime) {
			if (!mIsFading) {
				// Backdating the stamp by the lifespan makes the next Update enter fade-out at
				// progress 1, so the message is gone FadeDuration later; a second call while
				// fading does nothing.
				TimeStamp = (float)gameTime.TotalGameTime.TotalSeconds - Chat.DefaultNaturalLifespan; //simple trick ,like Textbox.ForceFadeOut()
				mIsFading = true;
			}
		}

		public override string ToString() {
			// Chat types get a "(Chat) " prefix plus the sender's name when a player is set, or
			// "Admin" for admin chat without one; other types return the bare text.
			if (MessageType == MessageType.AdminChat || MessageType == MessageType.GameChat || MessageType == MessageType.TeamChat) {
				if (SourcePlayer != null) {
					return "(Chat) " + SourcePlayer.Name + ": " + Text;
				} else {
					if (MessageType == MessageType.AdminChat) {
						return "(Chat) Admin: " + Text;
					}
				}
				return "(Chat) " + Text;
			} else {
				return Text;
			}
		}
	}
}
