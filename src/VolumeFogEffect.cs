using Antares;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof (Camera))]
[AddComponentMenu("Image Effects/(CALNEMEX) Volume Fog")]
[ExecuteInEditMode]
public class VolumeFogEffect : PostEffectsBase
{
	#region STATIC

	private static VolumeFogEffect _instance = null;
	public static VolumeFogEffect Instance { get { return VolumeFogEffect._instance; } }

    // Maximum count of control points for the spline density fog drawing
    protected const int MAX_SPLINES_COUNT = 16;

	// This is a factor that can be used to reduce the range of Z by multiply Z param (allows Z in ranges outside [0,1] like [0,4,000,000] for far clip)
	// This value is shared by C# and shaders !
	protected const float	FX_Z_COMPRESSION_FACTOR = 0.03f;

	#endregion

	#region FIELDS

		#region Maps Locators

		// These are the locators that we'll use to compute the map size, rotation and position
		//
		public GameObject		FogMapLocator							= null;

		#endregion

		#region Density Maps

		// Density maps :
		public Texture			DensityMapBaked							= null;
		protected RenderTexture m_StaticFogDensity						= null;	// Contains the density of the static probes (i.e. the "pools" of light)
		protected RenderTexture	m_SplinePaths							= null;	// Contains the density extrusion of spline paths (i.e. the light trails along paths)
		protected RenderTexture	m_ProjectorCircles						= null;	// Contains circles that represent the Projector feature

		// This one is computed at startup and can be queried to cast shadows on the scene !
		protected RenderTexture	m_FinalFogDensityMap					= null;

		#endregion

		#region Altitude Parameters

		// The z location of the bottom plane of the fog
		public float			FogAltitudeBottom						= 0.0f;

		// The z location of the top plane of the fog
		public float			FogAltitudeTop							= 1.5f;

		#endregion

		#region Light Parameters

		public float			AmbientIntensity						= -0.12f;		// Light intensity from the top
		public float			LightIntensity							= 0.7f;			// Light's intensity for both backlighting and front shadowing
		public float			LightMapOffset							= 0.0f;			// LightMap Sunset effect

		public GameObject		DirectionalLight						= null;			// Directional light injected by unity

		public float			LightMapIntensity						= 2.2f;			// Intensity of the light map
		public float			InitialFogAltitudeTop;
		public bool				m_bApplicationLostFocus					= false;		// Indicates the app lost focus and needs a complete refresh (otherwise, textures will remind their previous states)
		protected int			m_FramesBeforeRebuild					= 0;			// Once we're sure the application gained focus back, wait a certain amount of frames before actually reconstructing the textures
															
		#endregion

		#region Extinction Parameters	

		public Color			FogColor								= new Color(0.0745098f, 0.0f, 0.180392161f);	// Color of the fog
		public float			FogColorTintLighting					= 0.5f;		// The amount of light that's allowed to tint the fog color (if at 0, then fog color is always the same irrespective of lighting)

		public float			Extinction								= 13.0f;	// Fog is more opaque with lower values
		public float			ScatteringRatio							= 0.5f;		// Scattering ratio (the lower the darker...)
		public float			ScatteringAnisotropy					= 0.16f;	// Scattering anisotropy [-1,+1]
		public float			LightExtinction							= 20.0f;	// Light extinction
        public float            FogNormalStrength                       = 2.0f; // Fog normal strength

        #endregion

		#region Noise Parameters

		public Texture			NoiseTexture0							= null;

		public Texture			NoiseTexture1							= null;

		public Texture			NoiseTexture2							= null;

		public Texture			NoiseTexture3							= null;

		// Size of noise resolution
		public float			NoiseSize								= 3.0f;
	
		// Global offset for noise (avoids being at 0,0 where noise is sometimes weird)
		public float			NoiseOffset								= 0.33f;

		// Noise output factor
		public float			NoiseFactor								= 1.8f;

		// How fast does the noise scroll
		public float			NoiseScrollSpeed						= 0.8f;

		// In what direction does the noise scroll
		public float			NoiseScrollAngle						= 160.0f;

		// First octave amplitude
		public float			NoiseAmplitude1							= 1.0f;

		// First octave frequency (scroll)
		public float			NoiseFrequency1							= 0.3f;

		// First octave frequency (scintillation)
		public float			NoiseAnimationFrequency1				= 3.8f;

		// First octave animation speed (scintillation)
		public float			NoiseAnimationSpeed1					= 0.35f;

		// Second octave amplitude
		public float			NoiseAmplitude2							= 0.6f;

		// Second octave frequency (scroll)
		public float			NoiseFrequency2							= 0.8f;

		// Second octave frequency (scintillation)
		public float			NoiseAnimationFrequency2				= 8.2f;

		// Second octave animation speed (scintillation)
		public float			NoiseAnimationSpeed2					= 1.3f;
	
		#endregion

		#region FX Masking

		// Contains FX rendering
		private RenderTexture	m_RTFXMaskZ								= null;
		private RenderTexture	m_RTFXColorAlpha						= null;

		public float			FXSmooth								= 1.0f;		// Smoothing range for alpha generation

		public float			FXAlphaBrightness						= 0.39f;
		public float			FXAlphaContrast							= 2.1f;
		public float			FXAlphaGamma							= 3.8f;

		#endregion

		#region First Pass : Density Map Computation

		public int				FogMapSize								= 512;		// Size of the map used to compute the fog density (must be big enough for better details)

		#endregion

		#region Second Pass : Raymarch Fog

		// Initialized in OnEnable(), used in OnRenderImage() and assigned to the fog rendering shader => Params contain world-space Top Left corner + world-space axis vector to the right + world-space axis vector to the top
		protected Vector4		m_DensityMapParams						= new Vector4();

		public int				FogStepsCount							= 16;			// The amount of sectors chopping the ray

		// Downscaling factor applied to the RT into which we render raymarching (the lower, the later => 1 means no downscaling)
		public float			DownscaleFactor							= 0.25f;

		#endregion

		#region Temporal Adaptation

		public float				FogSmoothingSpeed						= 0.2f;		// Fog transitions fade speed


		// We need 2 texture to transfer some information temporally
		protected RenderTexture[]	m_DynamicFogDensity						= new RenderTexture[2];	// We need one to store our dynamic render (we blend all light zones until no modification is required) and use 1 in the camera RT atop of it

		// We need 2 texture for temporal adaptation
		protected RenderTexture[]	m_TemporalFogDensity					= new RenderTexture[2];	// Used to store the blurred version of the fog density map
		
		#endregion

		#region Haze

		public float				FogMipOffset							= 0.25f;	// Mip level of the fog map to use, allows the blurring effect

		#endregion

		#region Light Zones

		public int					MaxLightZonesDrawPerFrame				= 100;		// The allowed amount of light zones drawn per frame during tranition

		protected List<RALSAVO_IFogInteractor>		m_DynamicLightZones			= new List<RALSAVO_IFogInteractor>();	// List of all fog interactors = fog light zones
		public Color				LightZonesColor 						= new Color(0.0f, 0.0f, 0.0f);
		public float				LightZonesSmoothing						= 2.0f;	// Smoothing factor from 0 to 4 for outdoor falloff of light zones
		public float				_smoothRangeScale						= 0.64f;
		public Vector3				_offsetPositionCorrection				= new Vector3(-0.2f, 0.0f, -0.2f);

		#endregion

        #region Spline Points

        // Spline ID's always assigned in sequence (RED and BLUE from planes are always ID=1)
        protected Dictionary<AntaresBezierCurve,int>	m_Spline2ID	= new Dictionary<AntaresBezierCurve, int>();
        protected List<AntaresBezierCurve>				_currentSplineKeys = new List<AntaresBezierCurve>();
        protected int									m_SplineID	= 1; // So we *always* get the same colors even if we removed some paths

        protected Color[]							m_SplineColors = new Color[MAX_SPLINES_COUNT];

        public Color								SplinePathColor					= new Color(1,1,1);
        public float								SplinePathWidth					= 1.0f;	// The width of the spline path when drawn into the splines RT

        #endregion

        #region Projector Circles

        public float					ProjectorCircleWidth					= 0.2f;	// The width of the circles from 0 to 1

        #endregion

        #region DEBUGGING

	    protected bool							m_bEnableFogTemporalAdatation	= true;
        public bool EnableFogTemporalAdatation
        {
            get { return m_bEnableFogTemporalAdatation; }
            set { m_bEnableFogTemporalAdatation = value; }
        }


        public bool								ShowFXAlpha						= false;
		public int								m_DEBUGFog						= 8;

		#endregion

	#endregion

	#region METHODS

        protected bool m_bRebuildTextures       = true;

		#region General

		public VolumeFogEffect()
		{
		}

		private void Awake()
		{
			VolumeFogEffect._instance = this;
			InitialFogAltitudeTop = FogAltitudeTop;
		}

		private void Start()
		{
			//set number of steps & downscale according to the quality settings level
			switch (QualitySettings.GetQualityLevel())
			{
				case 0://very low
					this.FogStepsCount = 11;
					this.DownscaleFactor = 0.13f;
					break;

				case 1://Low
					this.FogStepsCount = 15;
					this.DownscaleFactor = 0.18f;
					break;

				case 2://Normal
					this.FogStepsCount = 20;
					this.DownscaleFactor = 0.23f;
					break;

				case 3://High
					this.FogStepsCount = 25;
					this.DownscaleFactor = 0.28f;
					break;

				case 4://Very High
					this.FogStepsCount = 32;
					this.DownscaleFactor = 0.33f;
					break;
			}

			if (RALSAVO_LevelManager.Instance != null)
			{
				RALSAVO_LevelManager.Instance.FogCompanionListChanged += FogLightZonesUpdate;
				RALSAVO_LevelManager.Instance.FogEnabled += this.FogEnableUpdate;
			}

		    if (RALSAVO_WavesSequencer.Instance != null)
		    {
		        RALSAVO_WavesSequencer.Instance.WaveActivated += this.NewWave;
		    }
		    if (RALSAVO_ModeSelector.Instance != null)
		    {
		        RALSAVO_ModeSelector.Instance.ProjectorActivated += this.DrawCircleProjector;
		    }
		}

	    private void OnApplicationPause(bool paused)
	    {
            // Doing soon is better than doing too late to ensure the fog was initialized correctly if ever the application paused too fast at startup (this event is sent two consecutive times in the same frame...)
	        if (paused)
	            return;

	        m_FramesBeforeRebuild = 5;

	        m_bApplicationLostFocus = true;
	        Debug.Log("REGENERATE FOG !");
	    }

	    public void RefreshBuildedTextures(int nbFrames_)
        {
            this.m_FramesBeforeRebuild  = nbFrames_;
            this.m_bApplicationLostFocus = true;
	    }

        protected void RebuildDensityTextures()
        {
            // Post-decrement: the rebuild fires on the frame the countdown reads exactly 0, then
            // the counter keeps going negative so it never fires again until
            // RefreshBuildedTextures or OnApplicationPause sets it back. With 5, the rebuild
            // happens on the sixth call after resume.
            if (m_FramesBeforeRebuild-- == 0)
            {
                m_bRebuildTextures = true;
            }

            // m_bRebuildTextures starts true, so the very first rendered frame always builds every
            // density texture even without a focus loss.
            if (!m_bRebuildTextures)
                return;

			// Create & clear density maps
	        DestroyRenderTextures();
			// Must run before any light zone, spline or circle is drawn, because those draws read
			// m_DensityMapParams to project world positions into the map.
			ComputeDensityMapParams();

			RenderTextureFormat	Format = RenderTextureFormat.ARGBHalf;

			m_StaticFogDensity = CreateRenderTexture("StaticFogDensity", FogMapSize, FogMapSize, Format);
            m_DynamicFogDensity[0] = CreateRenderTexture("DynamicFogDensity#0", FogMapSize, FogMapSize, Format);
            m_DynamicFogDensity[1] = CreateRenderTexture("DynamicFogDensity#1", FogMapSize, FogMapSize, Format);
			m_TemporalFogDensity[0] = CreateRenderTexture("TemporalFogDensity#0", FogMapSize, FogMapSize, Format);
			m_TemporalFogDensity[1] = CreateRenderTexture("TemporalFogDensity#1", FogMapSize, FogMapSize, Format);
			// Point filtering keeps the spline ID written per texel exact; bilinear filtering
			// would blend neighbouring IDs into values that match no palette entry.
			m_SplinePaths = CreateRenderTexture("SplinePaths", FogMapSize, FogMapSize, RenderTextureFormat.ARGB32, FilterMode.Point);
			m_ProjectorCircles = CreateRenderTexture("ProjectorCircles", FogMapSize, FogMapSize, RenderTextureFormat.ARGB32);
			m_FinalFogDensityMap = CreateRenderTexture("FinalFogDensity", FogMapSize, FogMapSize, Format);

			MaterialClearTexture.SetVector("_ClearColor", new Vector4(0, 0, 0, 0));
			MaterialClearTexture.SetFloat("_bUseSolidColor", 1.0f);
			Graphics.Blit(null, m_StaticFogDensity, MaterialClearTexture);
            Graphics.Blit(null, m_DynamicFogDensity[0], MaterialClearTexture);
            Graphics.Blit(null, m_DynamicFogDensity[1], MaterialClearTexture);
			Graphics.Blit(null, m_SplinePaths, MaterialClearTexture);
			Graphics.Blit(null, m_TemporalFogDensity[0], MaterialClearTexture);
			Graphics.Blit(null, m_TemporalFogDensity[1], MaterialClearTexture);
			Graphics.Blit(null, m_ProjectorCircles, MaterialClearTexture);

			if (RALSAVO_LevelManager.Instance != null)
			{	// Render the static light zones (the longest to evaluate) into the static fog density map
				SetLightZoneTarget(m_StaticFogDensity);
				foreach (RALSAVO_IFogInteractor LightZone in RALSAVO_LevelManager.Instance.StaticFogLightZones)
				{
					RenderLightZone(LightZone);
				}
				SetLightZoneTarget(null);
			}


	        if (RALSAVO_WavesSequencer.Instance != null)
	        {
                // NewWave re-adds splines and SplineAdded may append to _currentSplineKeys while
                // it runs, so the list is copied first instead of being enumerated directly.
                AntaresBezierCurve[] splinesDuplicate = new AntaresBezierCurve[this._currentSplineKeys.Count];
                this._currentSplineKeys.CopyTo(splinesDuplicate, 0);

                // clearFirst_ is false so existing spline IDs and colors are kept; only the paths
                // are redrawn into the freshly cleared spline map.
                NewWave(splinesDuplicate, false);
	        }


			// Notify that dynamic lights must be re-rendered
            NotifyDynamicLightsDirty(0);

            // Cleared last so that an exception thrown by CreateRenderTexture above leaves the
            // rebuild pending for the next frame.
            m_bRebuildTextures = false;
		}

        protected void DestroyRenderTextures()
        {
			// Unbinds any active target before destroying, so no destroyed texture stays bound as
			// the current render target.
			RenderTexture.active = null;
			SafeDestroy(ref m_StaticFogDensity);
            SafeDestroy(ref m_DynamicFogDensity[0]);
            SafeDestroy(ref m_DynamicFogDensity[1]);
            SafeDestroy(ref m_SplinePaths);
            SafeDestroy(ref m_TemporalFogDensity[0]);
            SafeDestroy(ref m_TemporalFogDensity[1]);
            SafeDestroy(ref m_ProjectorCircles);
			SafeDestroy(ref m_FinalFogDensityMap);

			SafeDestroy(ref m_RTFXColorAlpha);
			SafeDestroy(ref m_RTFXMaskZ);
        }

		protected RenderTexture CreateRenderTexture(string _Name, int _Width, int _Height, RenderTextureFormat _Format)
		{
			return CreateRenderTexture(_Name, _Width, _Height, _Format, FilterMode.Bilinear);
		}
		protected RenderTexture CreateRenderTexture(string _Name, int _Width, int _Height, RenderTextureFormat _Format, FilterMode _Filter)
		{
			RenderTexture	Result = new RenderTexture(_Width, _Height, 0, _Format);
			Result.name = _Name;
			Result.filterMode = _Filter;
			// Throws instead of returning null, so callers that test the result for null never see
			// that case; the exception propagates out of the render callback.
			if (!Result.Create())
				throw new Exception("Failed to create texture \"" + _Name + "\" !");

			return Result;
		}
		protected void SafeDestroy(ref RenderTexture _Texture)
		{
			if (_Texture != null)
				DestroyImmediate(_Texture);
			_Texture = null;
		}

		protected void OnEnable()
		{
			if (!SystemInfo.supportsImageEffects)
			{
				// Disabling in OnEnable stops OnRenderImage and the rest of the update callbacks
				// for this component.
				Debug.Log("Your machine does not support image effects : disabling fog...");
				enabled = false;
				return;
			}

			// 64 is the lowest accepted size; smaller maps disable the effect rather than being
			// clamped.
			if (FogMapSize < 64)
			{
				Debug.Log("Fog map size is too small ! Your map size should be > 64 (ideally, 512 or something)");
				enabled = false;
				return;
			}

			// OR keeps any depth mode already requested by other effects; the fog shaders rely on
			// the camera depth texture.
			GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;

			// Create materials
			if (!CreateMaterials())
			{
				Debug.Log("Failed creating materials !");
				enabled = false;
				return;
			}
		}

		protected void OnDestroy()
		{
			DestroyRenderTextures();
			DestroyMaterials();
		}

		#endregion

		#region FX Masking
		private GameObject		m_TempCamera			= null;
		private Shader			m_ReplacementShader		= null;
		
		private void		OnPreCull()
		{
			if (m_TempCamera == null)
			{	// We make a clone of the current camera that we'll use for rendering the front-end FXs in a separate buffer
				m_TempCamera = new GameObject("FXCamera", typeof(Camera));
				m_TempCamera.camera.enabled = false;
				m_TempCamera.hideFlags = HideFlags.HideAndDontSave;
			}


			Camera	TempCam = m_TempCamera.camera;
			// Copied every frame so the FX passes follow the main camera's transform, projection
			// and viewport.
			TempCam.CopyFrom(camera);	// Copy parameters

			if (m_ReplacementShader == null)
				m_ReplacementShader = LoadShader("Norvevik/FXSceneReplacement");

			// Override shading for the FX only
			if (m_ReplacementShader == null)
			{
				Debug.Log( "Failed to create replacement shader !" );
				return;
			}


			// Create render textures
			if (m_RTFXMaskZ == null || m_RTFXMaskZ.width != Screen.width || m_RTFXMaskZ.height != Screen.height)
			{
				if (m_RTFXMaskZ != null)
					DestroyImmediate(m_RTFXMaskZ);

				// Create RT that contains the FX rendering
				m_RTFXMaskZ = CreateRenderTexture( "FX Mask + ZBuffer", Screen.width, Screen.height, RenderTextureFormat.ARGBHalf);
				if (m_RTFXMaskZ == null)
				{
					Debug.Log( "Failed to create temp camera's render texture !" );
					return;
				}
			}

			if (m_RTFXColorAlpha == null || m_RTFXColorAlpha.width != Screen.width || m_RTFXColorAlpha.height != Screen.height)
			{
				if (m_RTFXColorAlpha != null)
					DestroyImmediate(m_RTFXColorAlpha);

				// Create RT that contains the FX rendering
				m_RTFXColorAlpha = CreateRenderTexture( "FX Color + Alpha", Screen.width, Screen.height, RenderTextureFormat.ARGBHalf);
				if (m_RTFXColorAlpha == null)
				{
					Debug.Log( "Failed to create temp camera's render texture !" );
					return;
				}
			}

			// Set globally before the replacement pass, since the replacement shader writes Z
			// multiplied by this factor into the mask buffer; the compose pass divides it back out
			// with the reciprocal.
			Shader.SetGlobalFloat("_FXZCompressionFactor", FX_Z_COMPRESSION_FACTOR);

			// First pass : generate Mask/Z-Buffer
			TempCam.SetReplacementShader( m_ReplacementShader, "RenderType" );
			TempCam.clearFlags = CameraClearFlags.SolidColor;
			// The alpha of 10000 fills empty pixels with a far depth value in the Z channel.
			TempCam.backgroundColor = new Color(0,0,0, 10000);	// Z=0 is infinity
			// The first pass draws layers 0 and 1, so scene geometry on layer 0 can occlude FX on
			// layer 1 in the depth buffer.
			TempCam.cullingMask = (1 << 0) | (1 << 1);	// Layers 0 and 1
			TempCam.targetTexture = m_RTFXMaskZ;
			TempCam.Render();
			TempCam.ResetReplacementShader();

			// Second pass : generate True color + alpha pre-multiplied to be used as a (at this occasion we use regular RALSAVO_Pool shader to avoid making another replacement shader)
			TempCam.cullingMask = 1 << 1;	// Only layer 1
			TempCam.clearFlags = CameraClearFlags.SolidColor;
			TempCam.backgroundColor = new Color(0,0,0,0);
			TempCam.targetTexture = m_RTFXColorAlpha;
			TempCam.Render();
		}

		#endregion

		#region Rendering

		protected bool			m_bDynamicFogDirty						= false;
		protected int			m_DynamicZonesRebuildStartIndex			= 0;	// As long as I may not have time to rebuild all dynamic zones in one frame (if they're too many), I keep track of the last rebuilt zone

		public override void OnRenderImage( RenderTexture _Source, RenderTexture _Destination )
		{
			if (!enabled)
				return;

			// Clamps run every frame so inspector edits or external writes cannot push the shaders
			// outside their ranges; for example FogStepsCount 100 becomes 64.
			SanitizeParameters();

			// Update local textures
			RebuildDensityTextures();

			// We also compute the fog on half screen resolution (performances constraint)
			RenderTexture	FogTexture					= RenderTexture.GetTemporary((int) (_Source.width * DownscaleFactor), (int) (_Source.height * DownscaleFactor), 0);
			FogTexture.filterMode						= FilterMode.Bilinear;

			// We need to send this to many shaders
			float	Tan									= Mathf.Tan( 0.5f * camera.fieldOfView * Mathf.PI / 180.0f );
			Vector4	CameraData							= new Vector4(camera.aspect * Tan, Tan, camera.nearClipPlane, camera.farClipPlane);

			// Send noise scroll angle
			float	fNoiseScrollAngle					= NoiseScrollAngle * Mathf.PI / 180.0f;
			// Degrees to a scaled direction: with angle 160° and speed 0.8, the scroll is 0.008 *
			// (cos 160°, sin 160°) ≈ (-0.0075, 0.0027).
			Vector2	NoiseScroll							= 0.01f * NoiseScrollSpeed * new Vector2(Mathf.Cos(fNoiseScrollAngle), Mathf.Sin(fNoiseScrollAngle));


            // Step 1 : Update the dynamic textures
            UpdateDynamicLights();

			// Step 2.1 : Temporarily adapt density fog
			MaterialTemporalAdaptation.SetTexture( "_TargetStaticFogDensityTex", m_StaticFogDensity );	
			MaterialTemporalAdaptation.SetTexture( "_TargetDynamicFogDensityTex", m_DynamicFogDensity[0] );	
			MaterialTemporalAdaptation.SetTexture( "_TargetSplinePathsDensityTex", m_SplinePaths );	
			MaterialTemporalAdaptation.SetTexture( "_PreviousFogDensityTex", m_TemporalFogDensity[0] );	
			// A zero delta time freezes the blend, which holds the previous density while temporal
			// adaptation is off.
			MaterialTemporalAdaptation.SetFloat( "_DeltaTime", m_bEnableFogTemporalAdatation ? Time.deltaTime : 0.0f );	
			MaterialTemporalAdaptation.SetFloat( "_FogSmoothingSpeed", FogSmoothingSpeed );	
			MaterialTemporalAdaptation.SetFloat( "_ImmediateFog", m_bImmediateFog ? 1.0f : 0.0f );	

			// Blit to target
			Graphics.Blit( null, m_TemporalFogDensity[1], MaterialTemporalAdaptation );

			// The immediate flag lasts only one frame: a single snap to the target density, then
			// normal easing resumes.
			m_bImmediateFog = false;

			// Swap
			RenderTexture Exchange					= m_TemporalFogDensity[0];
			m_TemporalFogDensity[0]					= m_TemporalFogDensity[1];
			m_TemporalFogDensity[1]					= Exchange;

			// Step 2.2 : Mix in the circle density (NOTE: we want that to go through the temporal adaptation pipeline !)
			MaterialMixTemporalAndImmediate.SetTexture( "_TemporallyAdaptedFogDensityTex", m_TemporalFogDensity[0] );
			MaterialMixTemporalAndImmediate.SetTexture( "_ProjectorCircleTex", m_ProjectorCircles );	

			// Circles are mixed after the temporal pass, so projector circles show at once without
			// easing.
			Graphics.Blit( null, m_FinalFogDensityMap, MaterialMixTemporalAndImmediate );


			// Step 3 : Render Fog
			MaterialRenderFog.SetTexture( "_NoiseTex0", NoiseTexture0 );
			MaterialRenderFog.SetTexture( "_FogDensityMap", m_FinalFogDensityMap );	// Fog density map

			MaterialRenderFog.SetVector( "_CameraData", CameraData );
			MaterialRenderFog.SetMatrix( "_Camera2World", transform.localToWorldMatrix );

			MaterialRenderFog.SetVector( "_DensityMapParams", m_DensityMapParams );

			// These fog altitudes must match those sent to the compose pass below, or raymarch and
			// composition would bound the fog differently.
			MaterialRenderFog.SetVector( "_FogParams", new Vector4(FogAltitudeBottom, FogAltitudeTop, 0.0f, 0.0f) );
			MaterialRenderFog.SetVector( "_NoiseParams", new Vector4(0.01f * NoiseSize, NoiseOffset, NoiseScroll.x, NoiseScroll.y) );
			MaterialRenderFog.SetVector( "_NoiseParams2", new Vector4(NoiseFactor, 0.0f, 0.0f, 0.0f) );

			MaterialRenderFog.SetVector( "_NoiseOctaveParams0", new Vector4(NoiseFrequency1, NoiseAnimationFrequency1, NoiseAmplitude1, NoiseAnimationSpeed1) );
			MaterialRenderFog.SetVector( "_NoiseOctaveParams1", new Vector4(NoiseFrequency2, NoiseAnimationFrequency2, NoiseAmplitude2, NoiseAnimationSpeed2) );

			MaterialRenderFog.SetVector( "_VolumeParams", new Vector4(Extinction, ScatteringRatio, ScatteringAnisotropy, LightExtinction) );
			MaterialRenderFog.SetVector( "_LightDirection", GetLightDirection() );

			MaterialRenderFog.SetFloat( "_AmbientIntensity", AmbientIntensity );
			MaterialRenderFog.SetFloat( "_LightMapIntensity", LightMapIntensity );
			MaterialRenderFog.SetFloat( "_LightMapOffset", LightMapOffset );

			MaterialRenderFog.SetFloat( "_FogMipOffset", FogMipOffset );
	        MaterialRenderFog.SetFloat("_FogNormalStrength", FogNormalStrength);

			MaterialRenderFog.SetFloat( "_FogStepsCount", FogStepsCount );

			Graphics.Blit( _Source, FogTexture, MaterialRenderFog );


			// Step 4 : Compose FX + Fog
			MaterialComposeFog.SetTexture( "_FogTex", FogTexture );
			MaterialComposeFog.SetTexture( "_FXTex", m_RTFXColorAlpha );
			MaterialComposeFog.SetTexture( "_FXZBufferTex", m_RTFXMaskZ );
			MaterialComposeFog.SetTexture( "_GrainTex", NoiseTexture1 );
			MaterialComposeFog.SetTexture( "_GrainTex2", NoiseTexture2 );

			MaterialComposeFog.SetVector( "_CameraData", CameraData );
			MaterialComposeFog.SetColor( "_FogColor", FogColor );
			MaterialComposeFog.SetFloat( "_TintLighting", FogColorTintLighting );
			// The reciprocal of the factor set in OnPreCull, which decodes the compressed FX
			// depth.
			MaterialComposeFog.SetFloat( "_FXZCompressionFactor", 1.0f / FX_Z_COMPRESSION_FACTOR );
			MaterialComposeFog.SetFloat( "_FXAlphaSmooth", FXSmooth );
			MaterialComposeFog.SetFloat( "_FXAlphaBrightness", FXAlphaBrightness );
			MaterialComposeFog.SetFloat( "_FXAlphaContrast", FXAlphaContrast );
			MaterialComposeFog.SetFloat( "_FXAlphaGamma", FXAlphaGamma );
			MaterialComposeFog.SetFloat( "_ShowFXAlpha", ShowFXAlpha ? 1.0f : 0.0f );

			MaterialComposeFog.SetVector( "_FogParams", new Vector4(FogAltitudeBottom, FogAltitudeTop, 0.0f, 0.0f) );
			MaterialComposeFog.SetMatrix( "_Camera2World", transform.localToWorldMatrix );

			// Blit to target
			Graphics.Blit( _Source, _Destination, MaterialComposeFog );

			RenderTexture.ReleaseTemporary( FogTexture );


            // Clear projector circle
            MaterialClearTexture.SetTexture("_ClearTexture", DensityMapBaked);
            MaterialClearTexture.SetFloat("_bUseSolidColor", 0.0f);
            MaterialClearTexture.SetFloat("_bInvertTextureAlpha", 1.0f);
            Graphics.Blit(null, m_ProjectorCircles, MaterialClearTexture);

            RenderTexture.active = null;
        }

		#endregion

		#region Dynamic Light Zones

		protected bool			m_bImmediateFog							= false;

		// Externally called functions
		protected void NotifyDynamicLightsDirty(int _RebuildStartIndex)
		{
            // Index 0 means a full rebuild from an empty buffer; any other index keeps the zones
            // already drawn and appends from that index on.
            if (_RebuildStartIndex == 0)
            {
                // This is a full rebuild => we want to make sure we start from a clear texture !
				MaterialClearTexture.SetVector("_ClearColor", new Vector4(0,0,0,0));
				MaterialClearTexture.SetFloat("_bUseSolidColor", 1.0f);
				Graphics.Blit(null, m_DynamicFogDensity[1], MaterialClearTexture);

            }
            else
            {
                // We're rebuilding from an existing buffer, simply start from current buffer but do not swap for now, we keep writing to the temp buffer until we have everything !
				MaterialClearTexture.SetTexture("_ClearTexture", m_DynamicFogDensity[0]);
				MaterialClearTexture.SetFloat("_bUseSolidColor", 0.0f);
				MaterialClearTexture.SetFloat("_bInvertTextureAlpha", 0.0f);
				Graphics.Blit(null, m_DynamicFogDensity[1], MaterialClearTexture);
			}

            m_bDynamicFogDirty				= true;
			// With an unchanged list the start index equals the list count, so UpdateDynamicLights
			// draws nothing and just swaps in the copied buffer.
			m_DynamicZonesRebuildStartIndex	= _RebuildStartIndex;	// Rebuild from this light zone index
		}

		public void ShowFogImmediately()
		{
			m_bImmediateFog = true;
		}

		public void ClearFogImmediately()
		{
			MaterialClearTexture.SetVector("_ClearColor", new Vector4(0,0,0,0));
			MaterialClearTexture.SetFloat("_bUseSolidColor", 1.0f);
			Graphics.Blit(null, m_TemporalFogDensity[0], MaterialClearTexture);
		}

	    public void DeleteStaticLightZones()
	    {
            MaterialClearTexture.SetVector("_ClearColor", new Vector4(0, 0, 0, 0));
            MaterialClearTexture.SetFloat("_bUseSolidColor", 1.0f);
            Graphics.Blit(null, m_StaticFogDensity, MaterialClearTexture);
	    }

	    public void Clear(RenderTexture _Target, Vector4 _Color)
		{
			MaterialClearTexture.SetVector("_ClearColor", _Color);
			MaterialClearTexture.SetFloat("_bUseSolidColor", 1.0f);
			Graphics.Blit(null, _Target, MaterialClearTexture);

			RenderTexture.active = null;
		}

		// Dynamically render light zones
		protected void UpdateDynamicLights()
		{
			if (!m_bDynamicFogDirty)
				return;	// We have an up-to-date light zones map !

			// Spreads a large rebuild over frames: 250 zones at 100 per frame take three frames,
			// with the old map shown until the swap.
			int	DynamicZonesRebuildEndIndex = Math.Min(m_DynamicLightZones.Count, m_DynamicZonesRebuildStartIndex + MaxLightZonesDrawPerFrame);

			// Rebuild each frame a certain amount of light zones (to avoid freezing of the app when loading a level)
			SetLightZoneTarget(m_DynamicFogDensity[1]);	// We always render to the new fog density target
			while (m_DynamicZonesRebuildStartIndex < DynamicZonesRebuildEndIndex)
			{
                RALSAVO_IFogInteractor LightZone = m_DynamicLightZones[m_DynamicZonesRebuildStartIndex];

				RenderLightZone(LightZone);

				// Next !
				m_DynamicZonesRebuildStartIndex++;
			}

			SetLightZoneTarget(null);

			// Returning here keeps m_bDynamicFogDirty set and the start index advanced, so the
			// next frame resumes exactly where this one stopped.
			if (m_DynamicZonesRebuildStartIndex != m_DynamicLightZones.Count)
			{	// We're not done rebuilding the texture !
				return;		// Wait for next frame !
			}


			// Finally, use the new fog density for rendering and release the old one
			RenderTexture	Exchange	= m_DynamicFogDensity[0];
			m_DynamicFogDensity[0]		= m_DynamicFogDensity[1];
			m_DynamicFogDensity[1]		= Exchange;

			m_bDynamicFogDirty			= false;

			// Directly show image, no transition, if we're just getting back from a lost focus state!
			if (m_bApplicationLostFocus)
			    ShowFogImmediately();

            m_bApplicationLostFocus = false;
		}

		/// <summary>
		/// Calls must be paired: a non-null target pushes the GL matrix and null pops it, so an
		/// unmatched call unbalances the GL matrix stack.
		/// </summary>
		protected void SetLightZoneTarget(RenderTexture _Target)
		{
			if (_Target != null)
			{
				GL.PushMatrix();
				RenderTexture.active = _Target;
			}
			else
			{
				RenderTexture.active = null;
				GL.PopMatrix();
			}

			// Set on each begin and end so the shared material always carries the current map
			// projection and zone settings.
			MaterialRenderLightZone.SetVector("_DensityMapParams", m_DensityMapParams);
			MaterialRenderLightZone.SetColor("_LightZonesColor", LightZonesColor);
			MaterialRenderLightZone.SetFloat("_LightZonesSmoothing", LightZonesSmoothing);
		}

		protected void RenderLightZone(RALSAVO_IFogInteractor _LightZone)
		{
			// Offset and range scale change every zone, static and dynamic alike, so editing them
			// needs a full texture rebuild to show up.
			MaterialRenderLightZone.SetVector("_LightZonePosition", _LightZone.Position + _offsetPositionCorrection);
			MaterialRenderLightZone.SetFloat("_LightZoneRadius", _LightZone.Range * _smoothRangeScale);
			MaterialRenderLightZone.SetPass(0);

			// Rebuild the quad each time for further flexibility
			GL.Begin(GL.QUADS);

			// Build a quad that covers the entire viewport : 4 vertices
			GL.TexCoord2(-1, -1);	// Pass the quad local coordinates in the texture slot
			GL.Vertex3(0, 0, 0);	// Issue fake vertex data (XYZ coordinates will not be overridden by vertex program)

			GL.TexCoord2(-1, +1);	// Pass the quad local coordinates in the texture slot
			GL.Vertex3(0, 0, 0);	// Issue fake vertex data (XYZ coordinates will not be overridden by vertex program)

			GL.TexCoord2(+1, +1);	// Pass the quad local coordinates in the texture slot
			GL.Vertex3(0, 0, 0);	// Issue fake vertex data (XYZ coordinates will not be overridden by vertex program)

			GL.TexCoord2(+1, -1);	// Pass the quad local coordinates in the texture slot
			GL.Vertex3(0, 0, 0);	// Issue fake vertex data (XYZ coordinates will not be overridden by vertex program)

			GL.End();
		}

		#endregion

        #region Spline Points

        protected void RenderSplinePath(AntaresBezierCurve _Spline, int _PaletteEntryIndex)
        {
            GL.PushMatrix();

            RenderTexture.active = m_SplinePaths;
            MaterialRenderSplinePath.SetVector("_DensityMapParams", m_DensityMapParams);
            MaterialRenderSplinePath.SetFloat("_SplineID", _PaletteEntryIndex);
            MaterialRenderSplinePath.SetFloat("_SplineWidth", SplinePathWidth);
            MaterialRenderSplinePath.SetPass(0);

			// Build quad strip from spline data
			BezierCurveSegment[] Segments = _Spline.Segments;
            // On an empty curve the matrix push and the target binding above are undone before
            // returning, keeping the GL stack balanced.
            if (Segments.Length < 1)
            {
                Debug.LogWarning("Empty spline !");
                RenderTexture.active = null;
                GL.PopMatrix();
                return;
            }

			int		Segments_Count = Segments.Length;
			int		SubSegments_Count = 1;
			GL.Begin(GL.QUADS);

				BezierCurveSegment	SubSegment;
				Vector3				SubSegmentInterpolatedPoint;
				Vector3				SubSegmentInterpolatedVelocityNormalized;
				SubSegment					= Segments[0];
				SubSegmentInterpolatedPoint	= SubSegment.GetInterpolatedPoint(0.0f);
				SubSegmentInterpolatedVelocityNormalized	= SubSegment.GetInterpolatedVelocity(0.0f);

				// Loft left
				GL.MultiTexCoord2(0, 0.0f, -1.0f);	// Tex coord will be modified by vertex program to generate proper tex coords based on distance to spline axis
				// The second texture coordinate is the horizontal perpendicular (-v.z, 0, v.x) of
				// the tangent; the vertex program pushes each vertex along it to give the path its
				// width.
				GL.MultiTexCoord3(1, -SubSegmentInterpolatedVelocityNormalized.z, 0.0f, +SubSegmentInterpolatedVelocityNormalized.x);
					GL.Vertex3(SubSegmentInterpolatedPoint.x, SubSegmentInterpolatedPoint.y, SubSegmentInterpolatedPoint.z);

				// Loft right
				GL.MultiTexCoord2(0, 0.0f, +1.0f);	// Tex coord will be modified by vertex program to generate proper tex coords based on distance to spline axis
				GL.MultiTexCoord3(1, +SubSegmentInterpolatedVelocityNormalized.z, 0.0f, -SubSegmentInterpolatedVelocityNormalized.x);
					GL.Vertex3(SubSegmentInterpolatedPoint.x, SubSegmentInterpolatedPoint.y, SubSegmentInterpolatedPoint.z);

			// SubSegments_Count is 1, so SubSegmentIndex always equals SegmentIndex + 1 and stays
			// within bounds up to the last segment.
			for (int SegmentIndex=0, SubSegmentIndex=SubSegments_Count; SegmentIndex < Segments_Count-1; SegmentIndex++, SubSegmentIndex += SubSegments_Count)
			{
				SubSegment					= Segments[SubSegmentIndex];
				SubSegmentInterpolatedPoint	= SubSegment.GetInterpolatedPoint(0.0f);
				SubSegmentInterpolatedVelocityNormalized	= SubSegment.GetInterpolatedVelocity(0.0f);

				// Loft right
				GL.MultiTexCoord2(0, 0.0f, +1.0f);	// Tex coord will be modified by vertex program to generate proper tex coords based on distance to spline axis
				GL.MultiTexCoord3(1, +SubSegmentInterpolatedVelocityNormalized.z, 0.0f, -SubSegmentInterpolatedVelocityNormalized.x);
					GL.Vertex3(SubSegmentInterpolatedPoint.x, SubSegmentInterpolatedPoint.y, SubSegmentInterpolatedPoint.z);

				// Loft left
				GL.MultiTexCoord2(0, 0.0f, -1.0f);	// Tex coord will be modified by vertex program to generate proper tex coords based on distance to spline axis
				GL.MultiTexCoord3(1, -SubSegmentInterpolatedVelocityNormalized.z, 0.0f, +SubSegmentInterpolatedVelocityNormalized.x);
					GL.Vertex3(SubSegmentInterpolatedPoint.x, SubSegmentInterpolatedPoint.y, SubSegmentInterpolatedPoint.z);

				// Re-fetching at the same parameter 0 makes this pair start the next quad at the
				// exact point where the previous quad ended.
				SubSegmentInterpolatedPoint	= SubSegment.GetInterpolatedPoint(0.0f);
				SubSegmentInterpolatedVelocityNormalized	= SubSegment.GetInterpolatedVelocity(0.0f);

				// Loft left
				GL.MultiTexCoord2(0, 0.0f, -1.0f);	// Tex coord will be modified by vertex program to generate proper tex coords based on distance to spline axis
				GL.MultiTexCoord3(1, -SubSegmentInterpolatedVelocityNormalized.z, 0.0f, +SubSegmentInterpolatedVelocityNormalized.x);
					GL.Vertex3(SubSegmentInterpolatedPoint.x, SubSegmentInterpolatedPoint.y, SubSegmentInterpolatedPoint.z);

				// Loft right
				GL.MultiTexCoord2(0, 0.0f, +1.0f);	// Tex coord will be modified by vertex program to generate proper tex coords based on distance to spline axis
				GL.MultiTexCoord3(1, +SubSegmentInterpolatedVelocityNormalized.z, 0.0f, -SubSegmentInterpolatedVelocityNormalized.x);
					GL.Vertex3(SubSegmentInterpolatedPoint.x, SubSegmentInterpolatedPoint.y, SubSegmentInterpolatedPoint.z);
			}

				// Connect to last point
				SubSegment					= Segments[Segments.Length-1];
				SubSegmentInterpolatedPoint	= SubSegment.GetInterpolatedPoint(1.0f);
				SubSegmentInterpolatedVelocityNormalized	= SubSegment.GetInterpolatedVelocity(1.0f);

				// Loft right
				GL.MultiTexCoord2(0, 0.0f, +1.0f);	// Tex coord will be modified by vertex program to generate proper tex coords based on distance to spline axis
				GL.MultiTexCoord3(1, +SubSegmentInterpolatedVelocityNormalized.z, 0.0f, -SubSegmentInterpolatedVelocityNormalized.x);
					GL.Vertex3(SubSegmentInterpolatedPoint.x, SubSegmentInterpolatedPoint.y, SubSegmentInterpolatedPoint.z);

				// Loft left
				GL.MultiTexCoord2(0, 0.0f, -1.0f);	// Tex coord will be modified by vertex program to generate proper tex coords based on distance to spline axis
				GL.MultiTexCoord3(1, -SubSegmentInterpolatedVelocityNormalized.z, 0.0f, +SubSegmentInterpolatedVelocityNormalized.x);
					GL.Vertex3(SubSegmentInterpolatedPoint.x, SubSegmentInterpolatedPoint.y, SubSegmentInterpolatedPoint.z);

			GL.End();

            RenderTexture.active = null;

            GL.PopMatrix();
        }

		public void SetSplineColor( AntaresBezierCurve _Spline, Color _Color )
        {
            if (!m_Spline2ID.ContainsKey(_Spline))
                throw new Exception("Notified of a spline removal but spline was never added in the first place !");

            int SplineID = m_Spline2ID[_Spline];
            // Like the shader's colour slots below, m_SplineColors (MAX_SPLINES_COUNT entries) is
            // zero-based while IDs start at 1.
            m_SplineColors[SplineID-1] = _Color;

            if (MaterialTemporalAdaptation)
            {
                // Shader color slots are zero-based while IDs start at 1, so ID 1 maps to
                // "_SplineColor0".
                MaterialTemporalAdaptation.SetColor("_SplineColor" + (SplineID-1), _Color);
            }
        }

        #endregion

        #region Projector Circles

        protected void RenderProjectorCircle( Vector3 _Position, float _Radius, Color _Color )
        {
            GL.PushMatrix();

            RenderTexture.active = m_ProjectorCircles;

            MaterialRenderProjectorCircle.SetVector("_DensityMapParams", m_DensityMapParams);
            MaterialRenderProjectorCircle.SetVector("_CirclePosition", _Position);
            // The inner radius is passed squared and normalized to the outer radius: a width of
            // 0.2 gives (0.8)² = 0.64.
            MaterialRenderProjectorCircle.SetFloat("_CircleInnerRadiusSquaredAndNormalized", (1.0f-ProjectorCircleWidth)*(1.0f-ProjectorCircleWidth));
            MaterialRenderProjectorCircle.SetFloat("_CircleOuterRadius", _Radius);
            MaterialRenderProjectorCircle.SetVector("_CircleColor", _Color);
            MaterialRenderProjectorCircle.SetPass(0);

            // Build quad that covers the entire renderable space
            GL.Begin(GL.QUADS);

            // 4 vertices
            GL.TexCoord2(-1, -1);   // Pass the quad local coordinates in the texture slot

            GL.Vertex3(0, 0, 0);    // Issue fake vertex data (XYZ coordinates will not be overridden by vertex program)

            GL.TexCoord2(-1, +1);   // Pass the quad local coordinates in the texture slot
            GL.Vertex3(0, 0, 0);    // Issue fake vertex data (XYZ coordinates will not be overridden by vertex program)

            GL.TexCoord2(+1, +1);   // Pass the quad local coordinates in the texture slot
            GL.Vertex3(0, 0, 0);    // Issue fake vertex data (XYZ coordinates will not be overridden by vertex program)

            GL.TexCoord2(+1, -1);   // Pass the quad local coordinates in the texture slot
            GL.Vertex3(0, 0, 0);    // Issue fake vertex data (XYZ coordinates will not be overridden by vertex program)

            GL.End();

            RenderTexture.active = null;

            GL.PopMatrix();
        }

        #endregion

		#region Materials Loading

		internal static Shader LoadShader( string _ShaderResourceName )
		{
			Shader	S = Shader.Find(_ShaderResourceName);
			if (S == null)
			{
				Debug.LogError("Shader resource \"" + _ShaderResourceName + "\" not found !");
				return null;
			}
			if (!S.isSupported)
			{
				Debug.LogError("Shader \"" + _ShaderResourceName + "\" has errors or is not supported on this machine !");
				return null;
			}

			return S;
		}

		internal static Material CreateMaterial(string _ShaderResourceName)
		{
			Shader	S = LoadShader(_ShaderResourceName);
			return S != null ? new Material(S) : null;
		}

		protected bool CreateMaterials()
		{
			if (MaterialClearTexture == null)
				MaterialClearTexture = CreateMaterial("Norvevik/Clear Texture");
			if (MaterialRenderLightZone == null)
				MaterialRenderLightZone = CreateMaterial("Norvevik/Render Light Zone");
			if (MaterialRenderSplinePath == null)
			    MaterialRenderSplinePath = CreateMaterial("Norvevik/Render Path");
			if (MaterialRenderProjectorCircle == null)
			    MaterialRenderProjectorCircle = CreateMaterial("Norvevik/Render Projector Circle");
			if (MaterialTemporalAdaptation == null)
				MaterialTemporalAdaptation = CreateMaterial("Norvevik/Fog Temporal Adaptation");
			if (MaterialMixTemporalAndImmediate == null)
				MaterialMixTemporalAndImmediate = CreateMaterial("Norvevik/Fog Density Temporal And Immediate Mixing");
			if (MaterialRenderFog == null)
				MaterialRenderFog = CreateMaterial("Norvevik/Fog Render");
			if (MaterialComposeFog == null)
				MaterialComposeFog = CreateMaterial("Norvevik/Fog Compose");

			// Every material must exist, otherwise the effect is disabled.
			return MaterialClearTexture != null && MaterialRenderLightZone != null && MaterialRenderSplinePath != null && MaterialRenderProjectorCircle != null && MaterialTemporalAdaptation != null && MaterialMixTemporalAndImmediate != null && MaterialRenderFog != null && MaterialComposeFog != null;
		}

        protected void DestroyMaterials()
        {
			if (MaterialClearTexture)
			{
				DestroyImmediate(MaterialClearTexture);
				MaterialClearTexture = null;
			}
            if (MaterialRenderLightZone)
            {
                DestroyImmediate(MaterialRenderLightZone);
                MaterialRenderLightZone = null;
            }
			if (MaterialRenderSplinePath)
			{
				DestroyImmediate(MaterialRenderSplinePath);
				MaterialRenderSplinePath = null;
			}
            if (MaterialRenderProjectorCircle)
            {
                DestroyImmediate(MaterialRenderProjectorCircle);
                MaterialRenderProjectorCircle = null;
            }
			if (MaterialTemporalAdaptation)
			{
				DestroyImmediate(MaterialTemporalAdaptation);
				MaterialTemporalAdaptation = null;
			}
			if (MaterialMixTemporalAndImmediate)
			{
				DestroyImmediate(MaterialMixTemporalAndImmediate);
				MaterialMixTemporalAndImmediate = null;
			}
			if (MaterialRenderFog)
			{
				DestroyImmediate(MaterialRenderFog);
				MaterialRenderFog = null;
			}
			if (MaterialComposeFog)
			{
				DestroyImmediate(MaterialComposeFog);
				MaterialComposeFog = null;
			}
		}
		#endregion

		#region Density Map Computation

		// List of materials used for fog rendering
		protected Material		MaterialClearTexture					= null;
        protected Material		MaterialRenderLightZone					= null;
		protected Material		MaterialRenderSplinePath				= null;
        protected Material		MaterialRenderProjectorCircle			= null;
		protected Material		MaterialTemporalAdaptation 				= null;
		protected Material		MaterialMixTemporalAndImmediate 		= null;
		protected Material		MaterialRenderFog 						= null;
		protected Material		MaterialComposeFog 						= null;

		private void SanitizeParameters()
		{
			ScatteringAnisotropy	= Mathf.Clamp( ScatteringAnisotropy, -0.99f, 0.99f );
			ScatteringRatio			= Mathf.Clamp( ScatteringRatio, 0.0f, 2.0f );
			LightIntensity			= Mathf.Clamp( LightIntensity, 0.0f, 10.0f );
			AmbientIntensity		= Mathf.Clamp( AmbientIntensity, -10.0f, 10.0f );
			LightMapIntensity		= Mathf.Clamp( LightMapIntensity, 0.0f, 10.0f );

			FogStepsCount				= Mathf.Clamp( FogStepsCount, 1, 64 );
			DownscaleFactor				= Mathf.Clamp( DownscaleFactor, 0.1f, 1.0f );
		}

		// Computes the X,Y,Z vector that we'll pass to the fog rendering shader so it knows where the density map projects in the world
		//
		protected void ComputeDensityMapParams()
		{
			// Initialize default parameters
			m_DensityMapParams = new Vector4(0, 0, 1, 1);	// Nothing will be read from density map & we will exit shader early

			if (FogMapLocator == null)
			{
				Debug.LogError("You didn't specify a FogMapLocator object for : can't locate nor determine the size of the density map !");
				return;
			}

			Transform	T = FogMapLocator.transform;

			// Check that object is not rotated (or at least assert it's only rotated about the Z axis (i.e. about 180° because it's facing DOWN))
			if (Math.Abs(T.right.x - -1) > 0.001f || Math.Abs(T.up.y - 1) > 0.001f || Math.Abs(T.forward.z - -1) > 0.001f)
			{
				Debug.LogError("The FogMapLocator object MUST NOT CHANGE ORIENTATION => Its rotation angles must be (0, 180, 0) !");
				return;
			}

			// Size is just the scale (divided by 10 because unity cube has size 10x10x10)
			float	fSizeX = 2.0f / (10.0f * T.localScale.x);	// Size is given in NDC so we invert it straight away
			float	fSizeZ = 2.0f / (10.0f * T.localScale.z);	// Size is given in NDC so we invert it straight away

			// Position is located exactly at the center of the object
			float	fX = T.position.x;
			float	fZ = T.position.z;

			m_DensityMapParams	= new Vector4(fX, fZ, fSizeX, fSizeZ);
		}

		protected Vector4 GetLightDirection()
		{
			Vector3	upDirection = DirectionalLight != null ? DirectionalLight.transform.up : Vector3.up;
			// The light's up axis is used as the direction, not its forward axis; the W component
			// carries the intensity that is clamped in SanitizeParameters.
			return new Vector4(upDirection.x, upDirection.y, upDirection.z, LightIntensity);
		}
        #endregion

        #region Messages

        protected void FogEnableUpdate(bool state_)
        {
            if (state_)
            {
                this.EnableFogTemporalAdatation = true;
                this.ShowFogImmediately();
            }
            else
            {
                this.EnableFogTemporalAdatation = false;
                this.ClearFogImmediately();
            }
        }

	    private static bool isNull(RALSAVO_IFogInteractor p)
	    {
	        // Cast to MonoBehaviour so Unity's overloaded null check also catches destroyed
	        // objects that plain interface null tests would miss.
	        return ((p as MonoBehaviour) == null);
	    }

        protected void FogLightZonesUpdate( ref List<RALSAVO_IFogInteractor> _LightZones, bool _modifyOrRemove )
        {
	        bool	bNeedsFullRebuild	= false;
            int		Count = m_DynamicLightZones.Count;
			int		TempCount = _LightZones.Count;

            // Any modify or remove event forces a full rebuild, since zones already drawn cannot
            // be erased from the accumulated map.
            if (_modifyOrRemove)
                bNeedsFullRebuild = true;	// Force a full rebuild everytime the layer configuration changes !

            // Check no light zone is destroyed...
            _LightZones.RemoveAll(isNull);

            // If we're missing some, we must start a full rebuild
            if (TempCount != _LightZones.Count)
                bNeedsFullRebuild = true;

            // Check no light zone was destroyed in-between too...
            m_DynamicLightZones.RemoveAll(isNull);

            // If we're missing some, we must start a full rebuild
            if (Count != m_DynamicLightZones.Count)
                bNeedsFullRebuild = true;

            foreach (RALSAVO_IFogInteractor LayerLightZone in _LightZones)
            {
                if (LayerLightZone.FogOvercast)
                {   // Indoor light zones never update for outdoor sky !
                    // Overcast zones are removed without forcing a full rebuild, so one already
                    // drawn stays in the map until some other change triggers a full rebuild.
                    m_DynamicLightZones.Remove(LayerLightZone);
                    continue;
                }

                // Is it already inside ?
                if (!m_DynamicLightZones.Contains(LayerLightZone))
                {
                    m_DynamicLightZones.Add(LayerLightZone);
                }
            }

            // Count is read before the removals; if anything was removed, the flag above already
            // forces index 0.
            if (bNeedsFullRebuild || !m_bDynamicFogDirty)
                NotifyDynamicLightsDirty(bNeedsFullRebuild ? 0 : Count);
        }

        protected void NewWave( AntaresBezierCurve[] splines_, bool clearFirst_ )
        {
            // Update splines
	        if (clearFirst_)
	        {
	            // SplineRemoved does not change m_Spline2ID, so enumerating it here is valid;
	            // removed splines keep their ID and are only colored black.
	            foreach (var splineKeyAndValue in this.m_Spline2ID)
	            {
	                this.SplineRemoved(splineKeyAndValue.Key);
	            }
            }

	        if (splines_ == null)
	            return;

            foreach (var spline in splines_)
            {
                this.SplineAdded(spline);
            }
        }

        protected void SplineAdded(AntaresBezierCurve _Spline)
        {
            if (_Spline == null)
                return;

			// Add a new entry if doesn't already exist.
            // Spline IDs behave as "ticks" and are always assigned in sequence (RED and BLUE from planes are always 0 and 1)
            if (!m_Spline2ID.ContainsKey(_Spline))
                this.m_Spline2ID.Add(_Spline, m_SplineID++);

            if (!this._currentSplineKeys.Contains(_Spline))
                this._currentSplineKeys.Add(_Spline);


            // Render the spline path into the spline path map
            RenderSplinePath(_Spline, m_Spline2ID[_Spline]);

            // Assign color
            SetSplineColor(_Spline, SplinePathColor);
        }

        protected void SplineRemoved(AntaresBezierCurve _Spline)
        {
            // Make it black (so it's transparent)
            SetSplineColor(_Spline, new Color(0, 0, 0));

            if (this._currentSplineKeys.Contains(_Spline))
                this._currentSplineKeys.Remove(_Spline);
        }

        protected void DrawCircleProjector(Vector3 _Position, float _Radius, Color _Color)
        {
            RenderProjectorCircle(_Position, _Radius, _Color);
        }
        #endregion

    // Called when the quality settings are changed.
	public void UpdateQuality()
	{
		// The values must match the presets in Start; only levels 0 to 4 are mapped, and other
		// levels keep the current settings.
		switch (QualitySettings.GetQualityLevel())
		{
		case 0://very low
			this.FogStepsCount = 11;
			this.DownscaleFactor = 0.13f;
			break;
			
		case 1://Low
			this.FogStepsCount = 15;
			this.DownscaleFactor = 0.18f;
			break;
			
		case 2://Normal
			this.FogStepsCount = 20;
			this.DownscaleFactor = 0.23f;
			break;
			
		case 3://High
			this.FogStepsCount = 25;
			this.DownscaleFactor = 0.28f;
			break;
			
		case 4://Very High
			this.FogStepsCount = 32;
			this.DownscaleFactor = 0.33f;
			break;
		}
	}

	#endregion

}
