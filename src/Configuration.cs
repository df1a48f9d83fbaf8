/*
 * Holds the difficulty presets and the selected one as static state. Parameters falls back to the
 * "Normal" preset until something assigns a value. IsOnBorne reports a screen of at most 320x240,
 * which GUIScript uses to choose its compact layout.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
	[System.Serializable]
	public class DifficultyConfiguration
	{
		public string name;
		public int playerHp;
		public float gameDifficulty;
		public float scoreMultiplier;
		public int powerLossOnHit;
		public bool reduceSpaceForSmall;

		public DifficultyConfiguration(string n, int hp, float difficulty, float score, int p, bool reduceSpace)
		{	
			name = n;
			playerHp = hp;
			gameDifficulty = difficulty;
			scoreMultiplier = score;
			powerLossOnHit = p;
			reduceSpaceForSmall = reduceSpace;
		}
	}

	public class Configuration
	{
		private static DifficultyConfiguration selectedConfiguration;

		/// <summary>
		/// Constructor arguments in order are name, player HP, game difficulty, score multiplier,
		/// power change on hit (negative) and reduceSpaceForSmall.
		/// </summary>
		public static DifficultyConfiguration[] Configurations = new DifficultyConfiguration[]
		{
			new DifficultyConfiguration("Easy", 5, 0, 0.5F, -1, false),
			new DifficultyConfiguration("Normal", 3, 0, 1, -2, true),
			new DifficultyConfiguration("Harder", 3, 0.5F, 2, -2, true),
			new DifficultyConfiguration("HARDCORE", 1, 1, 5, -10, true)
		};

		public static bool DebugLoad = true;

		public static DifficultyConfiguration Parameters {
			get
			{
				if(selectedConfiguration == null)
				{
					// No selection yet, so index 1 ("Normal") is returned without being stored.
					return Configurations[1];
				}
				return selectedConfiguration;
			}
			set {
				selectedConfiguration = value;
			}
		}

		public static bool IsOnBorne
		{
			get
			{
				// Both dimensions must be within the limit; for example, 320x480 returns false.
				return Screen.width <= 320 && Screen.height <= 240;
			}
		}
	}
}
