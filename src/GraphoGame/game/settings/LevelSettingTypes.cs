/*
 * Level selection settings: the selector style, optional practice and assessment categories, a
 * level cap, a show-all switch and a chooser that holds category names in order.
 */
using GraphoGame.levelchooser;

namespace Graphogame.levels
{
    public enum LevelSelectorType { MAP, STARS, DESK, LIST }

    public class LevelSelectionSettings
    {
        public LevelSelectorType selectorType;
        public string practiceCategory;
        public string assessmentCategory;
        public int maxLevel;
        public bool showAllLevels;
        public DefaultLevelChooser levelChooser;

        /// <summary>
        /// Every argument except the selector type is optional: unset categories and the chooser
        /// stay null, and maxLevel defaults to -1.
        /// </summary>
        public LevelSelectionSettings(LevelSelectorType selectorType, string practiceCategory = null, string assessmentCategory = null, int maxLevel = -1, bool showAllLevels = false, DefaultLevelChooser levelChooser = null)
        {
            this.selectorType = selectorType;
            this.practiceCategory = practiceCategory;
            this.assessmentCategory = assessmentCategory;
            this.maxLevel = maxLevel;
            this.showAllLevels = showAllLevels;
            this.levelChooser = levelChooser;
        }
    }
}

namespace GraphoGame.levelchooser
{
    /// <summary>
    /// Holds the level categories a chooser picks from, in order.
    /// </summary>
    public class DefaultLevelChooser
    {
        public string[] categories;

        /// <summary>
        /// The array is stored as given, not copied, so later changes to a passed array show here;
        /// called with no arguments, it is an empty array, not null.
        /// </summary>
        public DefaultLevelChooser(params string[] categories)
        {
            this.categories = categories;
        }
    }

    public class EkapeliAlkuLevelChooser : DefaultLevelChooser
    {
        /// <summary>
        /// Passes the categories straight to the base and adds no behaviour of its own.
        /// </summary>
        public EkapeliAlkuLevelChooser(params string[] categories) : base(categories) { }
    }

    public class EkapeliMaahanmuuttajaLevelChooser : DefaultLevelChooser
    {
        public EkapeliMaahanmuuttajaLevelChooser(params string[] categories) : base(categories) { }
    }
}

namespace GraphoGame.adaptation
{
    public enum ReadingLevelSetting { Automatic, Letters, Words, AuditoryDuration, Fluency }
}

namespace GraphoGame.adaptation.dimension
{
    public class DimensionSettings
    {
    }
}
