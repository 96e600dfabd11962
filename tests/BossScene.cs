// Builds a boss level on the level scene (LevelScene) as a boss scene would hold it, and reads what the player sees:
// for the boss and tutorial tests.
using System;
using UnityEngine;

/// <summary>
/// A boss level: the level scene with no sequencer waves and its intro on, a bar in the boss life panel, the intro
/// and end dialogues, and the boss (animated, on the Enemy layer, at the vortex). The profile is set as the map
/// leaves it for this boss (state Accessible on a first attempt); the shooter is the one companion unlocked.
/// Also what the tutorials share: dialogues, the arrow prefab, and the text ids the player was shown.
/// </summary>
public static class BossScene
{
	public static GameObject Boss;

	/// <summary>A dialogue of the scene: one line (a row of the localization table).</summary>
	public static CYREVIO_DialogueInstance Dialogue(string name_, string lineId_ = "DIAL_SAMPLE_01")
	{
		return MediaScene.Dialogue(name_, lineId_, Align.Left);
	}

	/// <summary>A wave of the boss: units shadows on the level's vortex and spline, one every delay_ seconds.</summary>
	public static RALSAVO_ShadowUnitsWave Wave(int units_, float delay_)
	{
		RALSAVO_ShadowUnitsWave wave = LevelScene.Get<RALSAVO_ShadowUnitsWave>(LevelScene.Obj("BossWave", null, typeof(RALSAVO_ShadowUnitsWave)));
		wave._vortex = LevelScene.Vortex.transform;
		Program.Set(wave, "_splines", new AntaresBezierCurve[] { LevelScene.Get<AntaresBezierCurve>(LevelScene.Spline) });
		wave._enemies = new UnitSpawn[units_];
		for (int i = 0; i < units_; i++) wave._enemies[i] = new UnitSpawn { _delay = delay_, _splineID = 0 };
		return wave;
	}

	/// <summary>A straight spline between two points.</summary>
	public static GameObject Spline(Vector3 from_, Vector3 to_)
	{
		GameObject go = LevelScene.Obj("BossSpline", null, typeof(AntaresBezierCurve));
		Vector3 a = Vector3.Lerp(from_, to_, 1f / 3f), b = Vector3.Lerp(from_, to_, 2f / 3f);
		LevelScene.Get<AntaresBezierCurve>(go).Segments = new Antares.BezierCurveSegment[] { new Antares.BezierCurveSegment(from_, a, b, to_) };
		return go;
	}

	/// <summary>A vortex of the scene at this place, opening in 1 s.</summary>
	public static GameObject Vortex(Vector3 at_)
	{
		GameObject go = LevelScene.Obj("BossVortex", null, typeof(RALSAVO_Vortex));
		go.transform.position = at_;
		Program.Set(LevelScene.Get<RALSAVO_Vortex>(go), "_openTime", 1f);
		Program.Set(LevelScene.Get<RALSAVO_Vortex>(go), "_arrivalDuration", 1f);
		Program.Set(LevelScene.Get<RALSAVO_Vortex>(go), "_closeDuration", 1f);
		return go;
	}

	/// <summary>
	/// Builds the boss level with boss T of this life, animated with these clips; setup_ sets the boss's own fields
	/// (waves and the like) before the scene wakes. The level is launched from the map, boss num_ in this state.
	/// </summary>
	public static T Build<T>(int num_, int life_, string[] clips_, Action<T> setup_, LevelState state_ = LevelState.Accessible) where T : RALSAVO_BasicBoss
	{
		T boss = null;
		LevelScene.Options options = new LevelScene.Options { Waves = new LevelScene.Wave[0], PlayIntro = true, MemoryLife = 1000 };
		options.BeforeWake = () =>
		{
			LevelScene.Obj("Bar", LevelScene.Panels["_lifeBarBossPanel"].gameObject, typeof(UIProgressBar));
			Dialogue("Dial_BossIntro");
			Dialogue("Dial_BossEnd", "DIAL_SAMPLE_02");
			foreach (GameObject prefab in LevelScene.CompanionPrefabs)
			{
				RALSAVO_BasicCompanion c = prefab.GetComponent<RALSAVO_BasicCompanion>();
				Program.Set(c, "_stunFXPrefab", LevelScene.Asset("StunFX", null, typeof(ParticleEmitter)));
				Program.Set(c, "_stunHazeFXPrefab", LevelScene.Asset("StunHazeFX", null, typeof(ParticleEmitter)));
				Program.Set(c, "_lightningFXPrefab", LevelScene.Asset("LightningFX", null));
			}

			Boss = LevelScene.Obj("Boss", null, typeof(T), typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(AudioSource),
				typeof(SteerForPathSimplified), typeof(Animation), typeof(CYREVIO_BasicAnimation));
			Boss.layer = LevelScene.Layer("Enemy");
			Boss.transform.position = LevelScene.VortexPosition;
			LevelScene.Get<CapsuleCollider>(Boss).center = new Vector3(0f, 1f, 0f);
			LevelScene.Get<CapsuleCollider>(Boss).radius = 1f;
			LevelScene.Animated(Boss, clips_);
			boss = LevelScene.Get<T>(Boss);
			AudioSource[] sources = Boss.GetComponents<AudioSource>();
			Program.Set(boss, "_life", life_);
			Program.Set(boss, "_introDial", "Dial_BossIntro");
			Program.Set(boss, "_introDialMusicId", 3);
			Program.Set(boss, "_endDial", "Dial_BossEnd");
			Program.Set(boss, "_audio1", sources[0]);
			Program.Set(boss, "_audio2", sources[1]);
			Program.Set(boss, "_outClip", GameTest.Sound("BossOut"));
			Program.Set(boss, "_agonizeClip", GameTest.Sound("Agonize"));
			Program.Set(boss, "_targetTransformRef", Boss.transform);
			Program.Set(boss, "_nameTextId", "BOSS_NAME");
			Program.Set(boss, "_descriptionTextId", "BOSS_DESC");
			GameObject impact = LevelScene.Fx("ImpactLight", "IMPACT_PROJ_LIGHT_VFXs");
			impact.AddComponent<ParticleEmitter>();
			Program.Set(boss, "_impactWithLightProjectileFXPrefab", impact);
			setup_(boss);
		};
		LevelScene.Build(options);
		Seen.Clear();

		CYREVIO_Mgr.Options.Subtitle = 1;
		LevelScene.FromMap(LevelType.Boss, num_);
		CYREVIO_Mgr.Profile.SetLevelState(LevelType.Boss, num_, state_);
		CYREVIO_Mgr.Profile.CompanionsLvl[(int)TypeOfCompanion.Shooter] = 1;
		return boss;
	}

	/// <summary>The text ids shown so far by RunUntil: dialogue lines, tips and subtitles.</summary>
	public static readonly System.Collections.Generic.HashSet<string> Seen = new System.Collections.Generic.HashSet<string>();

	/// <summary>
	/// Runs frames until the condition holds, pressing Space to pass each dialogue line and noting in Seen the text ids
	/// shown; fails past the given seconds.
	/// </summary>
	public static void RunUntil(Func<bool> condition_, float seconds_)
	{
		for (int n = (int)(seconds_ / Engine.FrameTime); !condition_(); n--)
		{
			if (n <= 0) throw new Exception("condition not reached in " + seconds_ + " s");
			bool press = CYREVIO_Mgr.Dialogue.IsPlaying && n % 30 == 0;
			if (press) Engine.Press(KeyCode.Space);
			Engine.Step();
			if (press) Engine.Release(KeyCode.Space);
			foreach (string path in new[] { "Dialogue/TextPanel/Text", "Tips/Description", "Subtitles/Offset/Label" }) Seen.Add(Shown(path));
		}
	}

	/// <summary>The arrow prefab of the tutorials.</summary>
	public static GameObject Arrow()
	{
		GameObject arrow = LevelScene.Asset("TutoArrow", null, typeof(RALSAVO_TutoArrow));
		LevelScene.Asset("Mesh", arrow, typeof(MeshRenderer));
		return arrow;
	}

	/// <summary>The tutorial arrows in the scene, by creation order.</summary>
	public static RALSAVO_TutoArrow[] Arrows()
	{
		return Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(RALSAVO_TutoArrow)), a_ => (RALSAVO_TutoArrow)a_);
	}

	/// <summary>Runs the intro (passing its dialogue) until the gameplay starts.</summary>
	public static void Play()
	{
		RunUntil(() => LevelScene.Manager.IntroPlayed, 30f);
		Engine.Run(0.6f);
	}

	/// <summary>A SpriteText of the managers (e.g. "Subtitles/Offset/Label", "Tips/Title").</summary>
	public static SpriteText Label(string path_)
	{
		return GameTest.Text(path_.Split('/')[0], path_.Substring(path_.IndexOf('/') + 1));
	}

	/// <summary>The text id a SpriteText of the managers shows.</summary>
	public static string Shown(string path_)
	{
		return Label(path_).textId;
	}

	/// <summary>The clip the music plays on its heard track.</summary>
	public static string Music()
	{
		AudioSource track = GameTest.MusicTrack();
		return track.isPlaying && track.clip ? track.clip.name : null;
	}

	public static bool Playing(string clip_)
	{
		return Boss.animation.IsPlaying(clip_);
	}
}
