/*
 * Draws the HUD with immediate-mode OnGUI: the life bar, score, highscore and level text. Other
 * code pushes values in through static setters on the one instance registered in Awake, and those
 * setters do nothing before it exists. When Configuration.IsOnBorne is true, most sizes and
 * offsets shrink or move for a small screen.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	public class GUIScript : MonoBehaviour 
	{
		private static GUIScript instance;
		public static GUISkin BorneGuiSkin { get { return instance.borneGuiSkin; } }
		public static GUISkin GuiSkin { get { return instance.guiSkin; } }

		public GUISkin guiSkin;
		public GUISkin borneGuiSkin;
		public Texture2D lifebarFrame;
		public Texture2D lifebar;
		public float lifebarWidth = 100;
		public float lifebarHeight = 15;
		public float lifebarMarginForFrame = 3;

		private PlayerScript player;
		private int score;
		private int highscore;
		private int lives;
		private int level;
		
		void Awake()
		{
			instance = this;
			// The player is looked up once, and the life bar reads its health to scale the fill.
			player = FindObjectOfType<PlayerScript>();
		}

		public static void SetScore(int score)
		{
			// Calls made before Awake, or with no GUIScript in the scene, are ignored.
			if(instance == null) { return; }
			instance.score = score;
		}
		
		public static void SetLives(int lives)
		{
			if(instance == null) { return; }
			instance.lives = lives;
		}
		
		public static void SetHighscore(int highscore)
		{
			if(instance == null) { return; }
			instance.highscore = highscore;
		}
		
		public static void SetLevel(int level)
		{
			if(instance == null) { return; }
			instance.level = level;
		}
		
		void OnGUI()
		{
			GUI.skin = Configuration.IsOnBorne ? borneGuiSkin : guiSkin;

			float gameHeight = 1024;
			float gameWidth = 768;
			float ratioX = Screen.width/gameHeight;
			float ratioY = Screen.height/gameWidth;
			Matrix4x4 scaleMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ratioX, ratioY, 1));
			
			int lifebarWidthMargin = 60;
			int lifebarX = -50;
			float rat = 1;
			float marginForFrame = lifebarMarginForFrame;

			int scoreWidth = 200;
			int scoreX = Screen.width/2 - scoreWidth/2;

			int highscoreWidth = 200;
			int highscoreX = Screen.width - scoreWidth;
			int levelX = -5;

			int topY = 10;
			int bottomY = 40;

			int bottomButtonY = Screen.height - 25;

			// The small-screen layout halves sizes through rat and moves the rows and left margins
			// up or in.
			if(Configuration.IsOnBorne)
			{
				rat = 0.5F;
				topY = 0;
				bottomY = topY + 20;

				lifebarX = -20;
				marginForFrame = lifebarMarginForFrame/2;

				lifebarWidthMargin = 30;

				scoreWidth = (int)(rat * scoreWidth);
				scoreX = Screen.width/2 - scoreWidth/2;					
				
				highscoreWidth = (int)(rat * highscoreWidth);
				highscoreX = Screen.width - scoreWidth;
				
				levelX = 0;
			}
			
			// LIFE
			GUI.Label(new Rect(lifebarX -1 , topY, 200* rat, 30), "LIFE");
			
			// The fill is inset by the margin and scaled by lives over StartHP. With width 100,
			// margin 3, 2 of 5 lives and rat 1, it is (100 - 6) * 0.4 = 37.6 wide, and it is drawn
			// before the frame so the frame sits on top.
			if(lives > 0)
				GUI.DrawTexture(new Rect(lifebarX + lifebarWidthMargin + marginForFrame, bottomY, (lifebarWidth - 2*marginForFrame) *((float)lives/(float)player.health.StartHP) * rat, lifebarHeight * rat), lifebar);
			GUI.DrawTexture(new Rect(lifebarX + lifebarWidthMargin, bottomY, lifebarWidth * rat, lifebarHeight * rat), lifebarFrame);
			
			// SCORE
			GUI.Label(new Rect(scoreX, topY, scoreWidth, 30), "SCORE");
			// Zero-padded to eight digits, so 1234 shows as 00001234.
			GUI.Label(new Rect(scoreX, bottomY, scoreWidth, 30*rat), score.ToString("00000000"));
			
			// HIGHSCORE
			GUI.Label(new Rect(highscoreX, topY, highscoreWidth, 30), "HIGHSCORE");
			GUI.Label(new Rect(highscoreX, bottomY, highscoreWidth, 30*rat), highscore.ToString("00000000"));

			// LEVEL
			var levelStr = level > 0 ? "LEVEL " + level : "GET READY";
			GUI.Label(new Rect(
				levelX, 
				bottomButtonY,
				(level > 0 ? 150 : 200) * rat, 30),
				levelStr);
		}
	}

}
