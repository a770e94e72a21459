using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    public enum GameMode
    {
        MainMission,
        Hunt
    }

    /// <summary>
    /// The stats of one monster: a model in the data, an owned copy, or an opponent.
    /// </summary>
    public class CharacterData
    {
        public string modelId;
        public int quality;
        public float MaxBlood;
        public float AttackValue;
        public float DefenceValue;
        public float speed;
    }

    /// <summary>
    /// A recipe: the models characterCompose1 and characterCompose2, in either order, make the
    /// model characterId with the chance successRate, for gold.
    /// </summary>
    public class CharacterComposeData
    {
        public string characterCompose1;
        public string characterCompose2;
        public string characterId;
        public float successRate;
        public int gold;
    }

    public class StageData
    {
        public int stageId;
        public string[] opponents;
    }

    /// <summary>
    /// The player's progress. Every change is saved to PlayerPrefs at once.
    /// </summary>
    public class Profile
    {
        private int gold;
        private string[] currentPlayerTeam;
        private int accumulatedDay;
        private int missionDay;

        public Profile(ProfileRecord record)
        {
            gold = record.Gold;
            currentPlayerTeam = record.CurrentPlayerTeam;
            accumulatedDay = record.AccumulatedDay;
            missionDay = record.MissionDay;
        }

        public int Gold
        {
            get { return gold; }
            set { gold = value; Save(); }
        }

        /// <summary>
        /// Four slots of owned monster ids, "-1" where a slot is empty.
        /// </summary>
        public string[] CurrentPlayerTeam
        {
            get { return currentPlayerTeam; }
            set { currentPlayerTeam = value; Save(); }
        }

        public int AccumulatedDay
        {
            get { return accumulatedDay; }
        }

        public int MissionDay
        {
            get { return missionDay; }
        }

        private void Save()
        {
            ProfileRecord record = new ProfileRecord
            {
                Gold = gold,
                CurrentPlayerTeam = currentPlayerTeam,
                AccumulatedDay = accumulatedDay,
                MissionDay = missionDay
            };
            PlayerPrefs.SetString(StrategyGameData.ProfileKey, JsonMapper.ToJson(record));
        }
    }

    /// <summary>
    /// The saved form of the profile.
    /// </summary>
    public class ProfileRecord
    {
        public int Gold;
        public string[] CurrentPlayerTeam;
        public int AccumulatedDay;
        public int MissionDay;
    }

    /// <summary>
    /// The saved form of the owned monsters.
    /// </summary>
    public class OwnedCharactersRecord
    {
        public int lastId;
        public Dictionary<string, CharacterData> characters = new Dictionary<string, CharacterData>();
    }

    /// <summary>
    /// The models of the game, the monsters the player owns (saved to PlayerPrefs as they change)
    /// and the opponents.
    /// </summary>
    public class CharacterDataConfig
    {
        public Dictionary<string, CharacterData> characterDataModelDictionary;
        public Dictionary<string, CharacterData> characterDataDictionary;
        public Dictionary<string, CharacterData> opponentDataDictionary;
        private readonly OwnedCharactersRecord owned;

        public CharacterDataConfig(Dictionary<string, CharacterData> models, Dictionary<string, CharacterData> opponents, OwnedCharactersRecord owned)
        {
            characterDataModelDictionary = models;
            opponentDataDictionary = opponents;
            this.owned = owned;
            characterDataDictionary = owned.characters;
        }

        /// <summary>
        /// A new owned copy of the model; returns its id, unique to this player.
        /// </summary>
        public string AddCharacter(string modelId)
        {
            CharacterData model = characterDataModelDictionary[modelId];
            owned.lastId++;
            string id = owned.lastId.ToString();
            characterDataDictionary[id] = new CharacterData
            {
                modelId = model.modelId,
                quality = model.quality,
                MaxBlood = model.MaxBlood,
                AttackValue = model.AttackValue,
                DefenceValue = model.DefenceValue,
                speed = model.speed
            };
            Save();
            return id;
        }

        public void RemoveCharacter(string id)
        {
            if (characterDataDictionary.Remove(id))
            {
                Save();
            }
        }

        private void Save()
        {
            PlayerPrefs.SetString(StrategyGameData.CharactersKey, JsonMapper.ToJson(owned));
        }
    }

    public class MissionConfig
    {
        private GameMode gameMode;

        /// <summary>
        /// The mode the next fight is played in; saved for the fight scene.
        /// </summary>
        public GameMode currentGameMode
        {
            get { return gameMode; }
            set
            {
                gameMode = value;
                PlayerPrefs.SetString(StrategyGameData.GameModeKey, value.ToString());
            }
        }
    }

    /// <summary>
    /// The game's data, read from Resources/Data/GameData.json, and the player's progress, kept in
    /// PlayerPrefs.
    /// </summary>
    public class StrategyGameData : Singleton<StrategyGameData>
    {
        public const string ProfileKey = "profile";
        public const string CharactersKey = "characters";
        public const string GameModeKey = "gameMode";
        private const string DataPath = "Data/GameData";

        public Profile profile;
        public CharacterDataConfig characterDataConfig;
        public List<CharacterComposeData> characterComposeDataList;
        public List<StageData> stageDataList;
        public MissionConfig missionConfig;

        /// <summary>
        /// The layout of the data file.
        /// </summary>
        public class GameDataFile
        {
            public int startingGold;
            public Dictionary<string, CharacterData> characterModels;
            public Dictionary<string, CharacterData> opponents;
            public List<CharacterComposeData> composeRecipes;
            public List<StageData> stages;
        }

        public StrategyGameData()
        {
            GameDataFile data = JsonMapper.ToObject<GameDataFile>(Resources.Load<TextAsset>(DataPath).text);
            characterComposeDataList = data.composeRecipes;
            stageDataList = data.stages;

            ProfileRecord record = PlayerPrefs.HasKey(ProfileKey)
                ? JsonMapper.ToObject<ProfileRecord>(PlayerPrefs.GetString(ProfileKey))
                : new ProfileRecord { Gold = data.startingGold, CurrentPlayerTeam = new[] { "-1", "-1", "-1", "-1" } };
            profile = new Profile(record);

            OwnedCharactersRecord owned = PlayerPrefs.HasKey(CharactersKey)
                ? JsonMapper.ToObject<OwnedCharactersRecord>(PlayerPrefs.GetString(CharactersKey))
                : new OwnedCharactersRecord();
            characterDataConfig = new CharacterDataConfig(data.characterModels, data.opponents, owned);

            missionConfig = new MissionConfig();
        }
    }
}
