/*
 * Shared constants and lookup tables, read by index from other scripts. The gamma updater reads
 * GAMMA_MIN and GAMMA_MAX using the options' Gamma value as the index.
 */
using UnityEngine;

/// <summary>
/// This class is storing all global enums and values of level data
/// </summary>
public static class RALSAVO_GlobalEnums
{
    #region Redondant with layers and tags
    /// <summary>
    /// These are plain ints, so they must be kept equal by hand to the layer numbers configured in
    /// the project.
    /// </summary>
    public const int LIGHT_OFF_COMPANION_LAYER = 14;
    public const int LIGHT_ON_COMPANION_LAYER = 11;
    #endregion

    /// <summary>
    /// The range of each companion (e.g. LIGHT_ZONE_SIZE[ (int) RALSAVO_Companion.EType.BLUE] >= 2;)
    /// </summary>
    public static readonly float[] LIGHT_ZONE_SIZE = new float[] { 1.5f, 2.5f, 3.5f, 4.5f, 5.5f };

    /// <summary>
    /// Both tables have 11 entries, so a valid gamma index runs from 0 to 10. Index 0 gives 0 and
    /// 0.5, index 5 gives 0 and 1, and index 10 gives 0.1 and 1. Below 5 only the top value drops;
    /// above 5 only the bottom value rises.
    /// </summary>
    public static readonly float[] GAMMA_MIN = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.02f, 0.04f, 0.06f, 0.08f, 0.1f };
    public static readonly float[] GAMMA_MAX = new float[] { 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f, 1f, 1f, 1f, 1f, 1f };

    public const int MAX_LIGHT_RANGE = 5;

    public const int NUMBER_OF_ENEMY_TYPES = 14;
    public const int NUMBER_OF_ENEMY_LEVELS = 10;
    public const int TERRAIN_SIZE = 200;
    public const int GRID_SIZE = 50;

    public const float FOG_VELOCITY_CLOSING = 0.11f;
    public const float FOG_VELOCITY_OPENING = 0.35f;
    public const float FOG_HIGHVELOCITY_OPENING = 0.70f;
    public const float TRANSLUCENT_SPEED = 1.0f;

    public const float TILE_SIZE = 4.0f;

    /// <summary>
    /// Arrays, vectors and colours are static readonly because const cannot hold them; array
    /// elements can still be written at runtime.
    /// </summary>
    public static readonly Vector3 MIN_SCALE = new Vector3(0.1f, 0.1f, 0.1f);

    public const float PATH_SHOWING_DELAY = 5.0f;

    public static readonly Color HARD_GREY = new Color(0.2f, 0.2f, 0.2f, 1.0f);

    /// <summary>
    /// Localization IDs in widget atlas
    /// </summary>
    public static readonly string[] COMPANION_NAME = new string[] {"OVERLAY_ID053", "OVERLAY_ID054", "OVERLAY_ID056", "OVERLAY_ID057", "OVERLAY_ID058", "OVERLAY_ID062", "OVERLAY_ID059", "OVERLAY_ID060", "OVERLAY_ID055", "OVERLAY_ID061"};
    /// <summary>
    /// Each description table is read by the same index as its name table above, so both must keep
    /// 10 entries in matching order.
    /// </summary>
    public static readonly string[] COMPANION_DESC = new string[] {"OVERLAY_ID085", "OVERLAY_ID086", "OVERLAY_ID087", "OVERLAY_ID089", "OVERLAY_ID088", "OVERLAY_ID091", "OVERLAY_ID090", "OVERLAY_ID093", "OVERLAY_ID094", "OVERLAY_ID092"};

    /// <summary>
    /// Localization IDs in widget atlas
    /// </summary>
    public static readonly string[] SPELL_NAME = new string[] {"OVERLAY_ID064", "OVERLAY_ID066", "OVERLAY_ID074", "OVERLAY_ID076", "OVERLAY_ID078", "OVERLAY_ID082", "OVERLAY_ID070", "OVERLAY_ID072", "OVERLAY_ID068", "OVERLAY_ID080"};
    public static readonly string[] SPELL_DESC = new string[] {"OVERLAY_ID065", "OVERLAY_ID067", "OVERLAY_ID075", "OVERLAY_ID077", "OVERLAY_ID079", "OVERLAY_ID083", "OVERLAY_ID071", "OVERLAY_ID073", "OVERLAY_ID069", "OVERLAY_ID081"};

    public static readonly string[] COMPANION_TIPS = new string[] {"TUTO_ID009", "TUTO_ID001", "TUTO_ID011", "TUTO_ID010", "TUTO_ID012", "TUTO_ID014", "TUTO_ID013", "TUTO_ID016", "TUTO_ID017", "TUTO_ID015"};

    /// <summary>
    /// Entries are positional and the IDs are not in numeric order, so reordering changes the text
    /// that an index returns. There are 24 entries.
    /// </summary>
    public static readonly string[] LEVEL_NAME = new string[] {"OVERLAY_ID025", "OVERLAY_ID026", "OVERLAY_ID027", "OVERLAY_ID028", "OVERLAY_ID029", "OVERLAY_ID030", "OVERLAY_ID031", "OVERLAY_ID032", "OVERLAY_ID034", "OVERLAY_ID033", "OVERLAY_ID035", "OVERLAY_ID036", "OVERLAY_ID037", "OVERLAY_ID038", "OVERLAY_ID039", "OVERLAY_ID040", "OVERLAY_ID041", "OVERLAY_ID042", "OVERLAY_ID043", "OVERLAY_ID044", "OVERLAY_ID045", "OVERLAY_ID049", "OVERLAY_ID050", "OVERLAY_ID051"};

    /// <summary>
    /// These six IDs are the same ones found at LEVEL_NAME indices 15 to 20.
    /// </summary>
    public static readonly string[] BONUS_NAME = new string[] {"OVERLAY_ID040", "OVERLAY_ID041", "OVERLAY_ID042", "OVERLAY_ID043", "OVERLAY_ID044", "OVERLAY_ID045"};

    /// <summary>
    /// These three IDs are the same ones found at LEVEL_NAME indices 21 to 23.
    /// </summary>
    public static readonly string[] BOSS_NAME = new string[] {"OVERLAY_ID049", "OVERLAY_ID050", "OVERLAY_ID051"};

    public static readonly Vector3 OUT_OF_SPACE_POS = new Vector3(-10000, 10000, 0);
}
