/*
 * Two independent pieces: a glow render material and a static holder for the current round's
 * settings. GlowMaterial looks up six named shader parameters when its effect loads, then on each
 * object draw fills them from its texture, tint colours, scale factors and the combined transform.
 * GameModeInfo keeps all session state in static fields, so every caller shares one game mode,
 * course mode, course and hole index, player slots and score table. Its helpers find the current
 * course and hole through GameData using those indexes, and turn the course mode into a hole
 * range.
 */
using System;
using System.Linq;
using GarageGames.Torque.T3D;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.Util;
using GarageGames.Torque.T2D;


namespace NsMinigolf
{
	#region Glow Materials
	/// <summary>
	/// The effect file path is fixed in the constructor; callers set TextureFilename, the tints and
	/// the scales, and these values reach the shader only when an object is drawn.
	/// </summary>
	public class GlowMaterial : RenderMaterial, ITextureMaterial
	{
		protected string _baseTexName;

		protected EffectParameter _worldViewProjParameter;
		protected EffectParameter _baseTextureParameter;
		protected EffectParameter _tintMultiplyParameter;
		protected EffectParameter _tintAddParameter;
		protected EffectParameter _scaleExpandParameter;
		protected EffectParameter _scaleBlurParameter;

		protected Resource<Texture> _baseTexture;

		protected Color _tintMultiply;
		protected Color _tintAdd;
		/// <summary>
		/// Both scale factors go to the shader unchanged as single floats; these defaults hold
		/// until the properties are set.
		/// </summary>
		protected float _scaleExpand = 0.05f;
		protected float _scaleBlur = 0.4f;

		public GlowMaterial()
		{
		    EffectFilename = "data\\shaders\\GlowEffect";
		}
		public Resource<Texture> Texture
		{
		    get { return _baseTexture; }
		}
		public string TextureFilename
		{
		    get { return _baseTexName; }
		    // Setting the name also loads the texture at once through the resource manager, so
		    // Texture stays in step with TextureFilename.
		    set { _SetTexture(value); }
		}
		public Color TintMultiply
		{
		    get { return _tintMultiply; }
		    set { _tintMultiply = value; }
		}
		public Color TintAdd
		{
		    get { return _tintAdd; }
		    set { _tintAdd = value; }
		}
		public float ScaleBlur
		{
		    get { return _scaleBlur; }
		    set { _scaleBlur = value; }
		}
		public float ScaleExpand
		{
		    get { return _scaleExpand; }
		    set { _scaleExpand = value; }
		}

		protected void _SetTexture(string bmap)
		{
		    _baseTexName = bmap;
		    _baseTexture = ResourceManager.Instance.LoadTexture(_baseTexName);
		}
		protected override string _SetupEffect(SceneRenderState srs, MaterialInstanceData materialData)
		{
		    base._SetupEffect(srs, materialData);

		    // The base setup runs first; the returned name is fixed and does not depend on the
		    // render state or the material data.
		    return "GlowEffect";
		}
		protected override void _SetupObjectParameters(RenderInstance renderInstance, SceneRenderState srs)
		{
		    base._SetupObjectParameters(renderInstance, srs);

		    // This is the full world-view-projection product, bound to the
		    // shader's view_proj_matrix; XNA row-vector order means world first, projection last.
		    Matrix worldViewProj = srs.World.Top * renderInstance.ObjectTransform * srs.View * srs.Projection;

		    // Each handle here is filled only by _LoadParameters, which finds it in the effect by
		    // name; after _ClearParameters they stay null until loaded again.
		    EffectManager.SetParameter(_worldViewProjParameter, worldViewProj);
		    EffectManager.SetParameter(_baseTextureParameter, _baseTexture.Instance);
		    // ToVector4 scales each byte channel from 0-255 to 0-1, so a tint of (255, 128, 0,
		    // 255) reaches the shader as about (1, 0.502, 0, 1).
		    EffectManager.SetParameter(_tintAddParameter, _tintAdd.ToVector4());
					EffectManager.SetParameter(_tintMultiplyParameter, _tintMultiply.ToVector4());
		    EffectManager.SetParameter(_scaleBlurParameter, _scaleBlur);
		    EffectManager.SetParameter(_scaleExpandParameter, _scaleExpand);
		}
		protected override void _LoadParameters()
		{
		    base._LoadParameters();

		    // Load the effect parameters to set
		    _worldViewProjParameter = EffectManager.GetParameter(Effect, "view_proj_matrix");
		    _baseTextureParameter = EffectManager.GetParameter(Effect, "baseTexture");
		    _tintAddParameter = EffectManager.GetParameter(Effect, "tint_add");
		    _tintMultiplyParameter = EffectManager.GetParameter(Effect, "tint_multiply");
		    _scaleExpandParameter = EffectManager.GetParameter(Effect, "scale_expand");
		    _scaleBlurParameter = EffectManager.GetParameter(Effect, "scale_blur");
		}
		protected override void _ClearParameters()
		{
		    base._ClearParameters();

		    _worldViewProjParameter = null;
		    _baseTextureParameter = null;
		    _tintAddParameter = null;
		    _tintMultiplyParameter = null;
		    _scaleExpandParameter = null;
		    _scaleBlurParameter = null;
		}
	}
	#endregion
	#region Game Mode Information
	/// <summary>
	/// Every member is static, so the mode, hole index, player slots and scores are one shared set
	/// of values for the whole program rather than per instance.
	/// </summary>
	public class GameModeInfo
	{
		public static string[] GameModeText
		{
			get { return sGameModeText; }
		}
		
		public static string[] GameModeDesc
		{
			get { return sGameModeDesc; }
		}
		
		public static string[] CourseModeText
		{ 
			get { return sCourseModeText; }
		}
		
		public static string[] CourseModeTextFull
		{
			get { return sCourseModeTextFull; }
		}
		
		public static int PlayerCount
		{
			get { return sPlayerCount; }
			set { sPlayerCount = value; }
		}
		
		/// <summary>
		/// Players and PlayerBalls start as 0, 1, 2, 3 for four slots, while PlayerCount starts at
		/// 1.
		/// </summary>
		public static int[] Players
		{
			get { return sPlayer; }
			set { sPlayer = value; }
		}
		
		public static int[] PlayerBalls
		{
			get { return sPlayerBall; }
			set { sPlayerBall = value; }
		}
		
		public static GameMode GameMode
		{
			get { return sGameMode; }
			set { sGameMode = value; }
		}

		public static CourseMode CourseMode
		{
			get { return sCourseMode; }
			set { sCourseMode = value; }
		}

		public static int CourseIndex
		{
			get { return sCourseIndex; }
			set { sCourseIndex = value; }
		}
		
		public static int HoleIndex
		{
			get { return sHoleIndex; }
			set { sHoleIndex = value; }
		}

		public static int[][] PlayerScore
		{
			get { return sPlayerScore; }
			set { sPlayerScore = value; }
		}

		private static string[] sGameModeText = new string[] { "Normal", "Race", "Safari", "Safari Race" };
		private static string[] sGameModeDesc = new string[] {	"Get into the cup in the fewest number of putts.",
																"Get the ball into the cup in the quickest time.",
																"Collect all the animals to open up the cup.",
																"Get into the cup as quickly as possible after collecting all the animals."};
		private static string[] sCourseModeText = new string[] { "Whole Course", "Front 9", "Back 9", "Single" };
		private static string[] sCourseModeTextFull = new string[] { "Whole Course", "Front Nine", "Back Nine", "Single" };

		protected static int sPlayerCount = 1;
		protected static int[] sPlayer = new int[4]{0,1,2,3};
		protected static int[] sPlayerBall = new int[4]{0,1,2,3};
		protected static GameMode sGameMode = GameMode.Normal;
		protected static CourseMode sCourseMode = CourseMode.FrontNine;
		protected static int sCourseIndex = 0;
		protected static int sHoleIndex = 0;
		/// <summary>
		/// Four players by 18 holes; SetPlayerScore writes at [player][sHoleIndex], so player 2 on
		/// hole index 9 fills sPlayerScore[2][9].
		/// </summary>
		protected static int[][] sPlayerScore = new int[][] { new int[18], new int[18], new int[18], new int[18] };
		
		public static string GetPlayerName( int i )
		{
		    // i indexes GameData.PlayerList directly and is not mapped through Players.
		    return GameData.PlayerList[i].name;
		}
		
		public static CourseInformation GetCurrentCourse()
		{
		    return GameData.CourseList[sCourseIndex];
		}
		
		public static HoleInformation GetCurrentHole()
		{
		    // Needs sCourseIndex to be in range of GameData.CourseList and sHoleIndex in range of
		    // that course's holes.
		    return GetCurrentCourse().holes[sHoleIndex];
		}
		
		public static int GetCurrentHolePar()
		{
		    return( GetCurrentHole().GetPar(sGameMode) );
		}
		
		public static string GetCurrentHoleParString()
		{
		    return( GetCurrentHole().GetParString(sGameMode) );
		}
		
		public static string FormatScore( int score, bool relative )
		{
			return( GameData.FormatScore(score, sGameMode, relative) );
		}

		public static string GetCurrentHolePath()
		{
			// Uses the hole's own number field, not sHoleIndex: with folder "C" and number 4 the
			// result is C\hole4.txscene.
			return( GetCurrentCourse().folder + "\\hole" + GetCurrentHole().number + ".txscene" );
		}
		
		/// <summary>
		/// Hole indexes are zero-based: Full and FrontNine start at 0, BackNine at 9, and Single
		/// starts and ends at the current hole index.
		/// </summary>
		public static int GetFirstHole()
		{
		    switch( sCourseMode )
		    {
		        case( CourseMode.Single ):
		            return sHoleIndex;
		        case( CourseMode.BackNine ):
		            return 9;
		        default:
		            return 0;
		    }
		}
		
		/// <summary>
		/// Pairs with GetFirstHole: FrontNine ends at 8 and both Full and BackNine end at 17,
		/// giving ranges 0-8, 9-17 and 0-17.
		/// </summary>
		public static int GetLastHole()
		{
		    switch( sCourseMode )
		    {
		        case( CourseMode.Single ):
		            return sHoleIndex;
		        case( CourseMode.FrontNine ):
		            return 8;
		        default:
		            return 17;
		    }
		}
		
		/// <summary>
		/// True only for the final index of the current mode's range, for example 8 in FrontNine;
		/// in Single mode the comparison is against sHoleIndex itself.
		/// </summary>
		public static bool IsLastHole( int hole )
		{
		    return hole == GetLastHole();
		}
		
		public static bool IsRace()
		{
		    // SafariRace counts as both a race and a safari, so IsRace and IsSafari can both be
		    // true at once.
		    return (sGameMode == GameMode.Race || sGameMode == GameMode.SafariRace);
		}
		
		public static bool IsSafari()
		{
		    return (sGameMode == GameMode.Safari || sGameMode == GameMode.SafariRace);
		}
		
		/// <summary>
		/// Single has no case, so the hole index chosen earlier is kept as the one hole to play.
		/// </summary>
		public static void SetInitialHole()
		{
		    switch( sCourseMode )
		    {
		        case( CourseMode.FrontNine ):
		        case( CourseMode.Full ):
		            sHoleIndex = 0;
		            break;
		        case( CourseMode.BackNine ):
		            sHoleIndex = 9;
		            break;
		    }
		}
		
		public static void SetPlayerScore( int player, int score )
		{
		    // player must be 0-3 and sHoleIndex 0-17, or the array access throws
		    // IndexOutOfRangeException.
		    sPlayerScore[player][sHoleIndex] = score;
		}
	}
	#endregion
}
