/*
 * Defines map data: game modes, target platforms, a performance snapshot, and the serialisable
 * MapSettings with its version-only base class. RemoteMapMetadata copies the version and snapshot
 * out of a CustomMap's metadata. HideInInspector fields are still serialised but hidden from
 * editing.
 */
using System;
using UnityEngine;

namespace Garnevio
{
    public enum GameModeID
    {
        Brawl = 0,
        /// <summary>
        /// Members after Brawl take the next values, 1 to 3.
        /// </summary>
        ClassicBrawl,
        Tower,
        CaptureTheBox,
    }
}

namespace Garnevio.Govigedit
{
    public enum SupportedPlatform
    {
        /// <summary>
        /// SelectMapScreen compares supportedPlatforms against this enum's member count to detect a
        /// full export.
        /// </summary>
        Android = 13,
        StandaloneWindows64 = 19
    }
    
    [Serializable]
    public struct QuestPerformanceSnapshot
    {
        public int triCount;
        public bool hasCustomShaders;
        public int totalRenderers;

        public QuestPerformanceSnapshot(int triCount, bool hasCustomShaders, int totalRenderers)
        {
            this.triCount = triCount;
            this.hasCustomShaders = hasCustomShaders;
            this.totalRenderers = totalRenderers;
        }
    }

    [Serializable]
    public struct RemoteMapMetadata
    {
        public Version exportedVersion;
        public QuestPerformanceSnapshot performanceSnapshot;

        /// <summary>
        /// Reads customMap.Metadata directly, so Metadata must not be null.
        /// </summary>
        public static RemoteMapMetadata FromCustomMap(CustomMap customMap)
        {
            return new RemoteMapMetadata
            {
                exportedVersion = customMap.Metadata.exportedVersion,
                performanceSnapshot = customMap.Metadata.performanceSnapshot
            };
        }
    }
    
    [Serializable]
    public class MapSettings : MapSettingsVersionOnly
    {
        [HideInInspector]
        public string guid;
        [HideInInspector]
        public string perMapGuid;

        [HideInInspector] 
        public bool hasPreviewImage;
        [Tooltip("Optional. Recommended size of 1920x1080. ")]
        public Texture2D PreviewImage;

        public enum MovementType
        {
            Standing,
            Roomscale
        }

        [SerializeField]
        public MovementType movementType;
        
        public enum PlayAngle
        {
            _180,
            _360
        }

        [SerializeField]
        public PlayAngle playAngle;

        [HideInInspector]
        public QuestPerformanceSnapshot performanceSnapshot;
        
        /// <summary>
        /// With the defaults this gives "Custom Map &lt;alpha=#66&gt;by Anonymous&lt;/color&gt;",
        /// with the author shown dimmed in TextMeshPro.
        /// </summary>
        public string MapNameUi => $"{mapName} <alpha=#66>by {mapAuthor}</color>";
        public string mapName = "Custom Map";
        [TextArea]
        public string mapDescription = "Just Another Custom Map.";
        public string mapAuthor = "Anonymous";
        
        [HideInInspector]
        public GameModeID[] supportedModes;

        [HideInInspector] 
        public SupportedPlatform[] supportedPlatforms;
        
        public void NewGuid()
        {
            // Replaces only guid; perMapGuid is left untouched.
            guid = Guid.NewGuid().ToString();
        }
    }

    [Serializable]
    public class MapSettingsVersionOnly
    {
        [HideInInspector]
        public Version exportedVersion = new Version(0, 0, 0, "");
    }
}
