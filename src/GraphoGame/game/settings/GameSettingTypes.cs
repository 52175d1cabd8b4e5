/*
 * Plain setting types used by game configuration: enums of choices and small classes whose field
 * initializers give the defaults when nothing else is set.
 */
using System;
using System.Collections.Generic;
using GraphoGame.contentmanagement.scenemanagement;

namespace GraphoGame.game
{
    public enum ItemCase { ORIGINAL, SMALL_LETTER, CAPITAL_LETTER }

    public enum ScoreMeterType { NONE, RADIAL, RADIAL_BOTH }

    public enum InstructorType { Starling, Pelican }

    /// <summary>
    /// Flags combine: Console | MiniLogs is 3, and all three logging kinds together are 7; None is
    /// 0.
    /// </summary>
    [Flags]
    public enum LoggingLevel { None = 0, Console = 1, MiniLogs = 2, FullLogs = 4 }

    public class Reward
    {
        public enum RewardType { None, Coins, ConstantCoins }
    }

    public class ResearchSettings
    {
        public float limitExtraActivitySeconds;
    }

    public class NewPlayerReward
    {
    }

    public class PlayerCreationSettings
    {
        public SceneName playerCreationScene = SceneName.NewPlayer;
        public bool askPlayerCode;
    }

    [Flags]
    public enum CardCategory { none = 0, pool_card = 1, eink_card = 2, lennu_card = 4 }

    [Flags]
    public enum CardFeature { none = 0, basic = 1 }

    public class CardSettings
    {
        /// <summary>
        /// By default every category is available, and the three flags together make 7.
        /// </summary>
        public CardCategory availableCardCategories = CardCategory.pool_card | CardCategory.eink_card | CardCategory.lennu_card;
        public CardFeature availableCardFeatures = CardFeature.basic;
        public HashSet<int> blacklistedCardIDs = new HashSet<int>();

        public void BlacklistCardIDs(int[] cardIDs)
        {
            // UnionWith skips IDs that are already present, so repeated calls never duplicate an
            // ID; a null array throws ArgumentNullException.
            blacklistedCardIDs.UnionWith(cardIDs);
        }
    }

    public class ShopSettings
    {
        public enum ProgressType { Dynamic, PassedLevelsPercentage }

        public float shopPriceMultiplier = 1f;
        public ProgressType progressType;
        public bool showLockedItems;
    }
}
