/*
 * Turns level XML into object trees through XmlSerializer. LevelInfoList holds one LevelInfo per
 * level, each LevelInfo holds its SpawnInfo entries, and each SpawnInfo may carry a LootInfoList
 * of weighted loot. Load reads a TextAsset from Resources, parses it into an XmlDocument and
 * writes it back to a memory stream before deserializing. LoadFromText deserializes a string
 * directly. Both readers use the same settings, which skip DTDs and resolve no external resources.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

public class LevelReader : MonoBehaviour {

    /// <summary>
    /// Elements take their field names unless an attribute renames them, so each level is read as a
    /// LevelInfo element with a value attribute, inside a LevelInfoList wrapper under the
    /// LevelManager root.
    /// </summary>
    [XmlRoot("LevelManager")]
    public class LevelInfoList {
        [XmlArray("LevelInfoList"), XmlArrayItem("LevelInfo")]
        public List<LevelInfo> Levels = new List<LevelInfo>();

        public class LevelInfo {

            [XmlAttribute("value")]
            public int Value;
            public int MaxSpawners;
            public bool ReplaceSpawners;
            public bool KeepSpawners;
            public float SpawnCoolDown;

            public Spawner.SpawnerType BossObjective;
            public float TimeObjective;
            public int EnemyObjective;
            public int SpawnerObjective;

            /// <summary>
            /// With XmlElement and no wrapper, each SpawnInfo element placed directly inside a
            /// LevelInfo becomes one list entry, in document order.
            /// </summary>
            [XmlElement("SpawnInfo")]
            public List<SpawnInfo> Spawners = new List<SpawnInfo>();
        }
    }

    public class SpawnInfo {
        [XmlAttribute("isBoss")]
        public bool IsBoss;
        public bool IsLevelSpawner;
        public Spawner.SpawnerType SpawnerType;
        public bool HasFixedPosition;
        public int MaxEnemysSimultaneous;
        public float MinDelayBetweenSpawns;
        public float MaxDelayBetweenSpawns;
        public int MinSpawnCount;
        public int MaxSpawnCount;
        public float FailCoolDown;
        public int MaxPerRound;
        public float SpawnerDuration;
        public int KillObjective;
        [XmlElement("LootInfo")]
        public LootInfoList LootInfo;
    }

    public class LootInfoList {
        [XmlAttribute("probability")]
        public float Probability;

        [XmlElement("Loot")]
        public List<LootInfo> Loots = new List<LootInfo>();

        public class LootInfo {
            public PoolableEnum PoolEnum;
            public int Amount;
            public float Probability;
        }
    }

    static string levelXmlPath = "XmlData/levels";

    public static string LevelXmlPath {
        get {
            return LevelReader.levelXmlPath;
        }
    }

    /// <summary>
    /// DtdProcessing.Ignore skips any DOCTYPE instead of throwing, and the null resolver means no
    /// external entity or schema is fetched.
    /// </summary>
    static XmlReaderSettings safeReaderSettings() {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Ignore;
        settings.XmlResolver = null;
        return settings;
    }

    /// <summary>
    /// resourcesPath is relative to a Resources folder and has no file extension, as LevelXmlPath
    /// shows.
    /// </summary>
    public static LevelInfoList Load(string resourcesPath) {
        TextAsset _xml = Resources.Load<TextAsset>(resourcesPath);

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(_xml.text);

        using (MemoryStream stream = new MemoryStream()) {
            xmlDoc.Save(stream);
            // The reader must start at the beginning of the re-saved document; without this Seek
            // it would start at the stream's end and find no content.
            stream.Seek(0, SeekOrigin.Begin);
            XmlSerializer serializer = new XmlSerializer(typeof(LevelInfoList));
            return serializer.Deserialize(XmlReader.Create(stream, safeReaderSettings())) as LevelInfoList;
        }
    }

    /// <summary>
    /// Same deserialization as Load, taken straight from a string with no Resources lookup and no
    /// XmlDocument pass.
    /// </summary>
    public static LevelInfoList LoadFromText(string text) {
        XmlSerializer serializer = new XmlSerializer(typeof(LevelInfoList));
        return serializer.Deserialize(XmlReader.Create(new StringReader(text), safeReaderSettings())) as LevelInfoList;
    }
}
