/*
 * Builds random display names for decks by joining a word from one of three word lists with a noun
 * from a fourth list. Generate first draws a number to pick one of three templates. It then draws
 * one entry from that template's list and one from the noun list, and formats them into the
 * result. All draws come from one shared random generator, so which names appear depends on how
 * many draws were made before. The lists are only read here and act as fixed pools of words.
 */
using System.Collections.Generic;
using Impeller;

namespace IroncladWar
{
    /// <summary>
    /// All members are static, so the word pools and the generator exist once per program run and
    /// are shared by every caller.
    /// </summary>
    public static class IW_DeckNameGenerator
    {
        /// <summary>
        /// Created once, when the class is first used, and shared by every Generate call. It is not
        /// reseeded here, so consecutive names come from one continuing random sequence.
        /// </summary>
        static RandomGenerator random = new RandomGenerator ();

        /// <summary>
        /// Adjectives for the bare "{adjective} {noun}" template. For example, "Brazen" paired with
        /// "Gambit" gives "Brazen Gambit", with no leading article.
        /// </summary>
        static readonly List<string> adjectiveList = new List<string> {
            "Able", "Acute", "Adamant", "Adept", "Agile", "Agreeable",
            "Almighty", "Ample", "Ancient", "Appalling", "Apt", "Ardent",
            "Arid", "Astute", "Awful", "Barbed", "Beastly", "Beautiful",
            "Bellicose", "Blazing", "Bloodshot", "Bold", "Brave",
            "Brazen", "Bright", "Brilliant", "Brisk", "Brutal",
            "Bumbling", "Burning", "Cardinal", "Classic", "Clever",
            "Cobalt", "Considerable", "Crafty", "Crazy", "Crooked",
            "Cunning", "Curious", "Cryptic", "Dandy", "Dashing",
            "Dastardly", "Dazzling", "Deft", "Delectable", "Delicate",
            "Delightful", "Desert", "Devilish", "Dexterous", "Dire",
            "Divine", "Durable", "Effective", "Elegant", "Emerald",
            "Eminent", "Empty", "Endless", "Enduring", "Energetic",
            "Enjoyable", "Esteemed", "Damnable", "Exalted", "Exceptional",
            "Exultant", "Fallow", "Famed", "Famous", "Feeble",
            "Fervent", "Fevered", "Fierce", "Fiery", "Fine",
            "Flawless", "Flighty", "Foolhardy", "Foolish", "Formidable",
            "Frightful", "Frigid", "Frivolous", "Furtive", "Gallant",
            "Genius", "Glorious", "Golden", "Grand", "Grave",
            "Great", "Grisly", "Grotesque", "Hallowed", "Halting",
            "Hapless", "Hardy", "Harebrained", "Hastened", "Heroic",
            "Hidden", "Honest", "Honorable", "Horrid", "Icy",
            "Illusory", "Illustrious", "Immense", "Immortal", "Imprudent",
            "Industrious", "Inevitable", "Ingenious", "Innate", "Insane",
            "Invincible", "Iron", "Ironclad", "Irrational", "Ivory",
            "Jaded", "Jagged", "Jaunty", "Knowing", "Loathsome",
            "Lovely", "Lucky", "Ludicrous", "Lumbering", "Mad",
            "Maddening", "Magnificent", "Malevolent", "Marvelous", "Melodic",
            "Merciful", "Merciless", "Metallic", "Mighty", "Monstrous",
            "Morose", "Mundane", "Nefarious", "Nervous", "Nimble",
            "Nitwitted", "Noble", "Notable", "Noteworthy", "Old",
            "Ominous", "Peculiar", "Piercing", "Platinum", "Pointed",
            "Potent", "Practical", "Preposterous", "Prosperous", "Pugnacious",
            "Quick", "Quixotic", "Radiant", "Reliable", "Remarkable",
            "Renowned", "Resolute", "Ridiculous", "Robust", "Ruthless",
            "Sacred", "Sagely", "Sanguine", "Saturnine", "Saucy",
            "Scarlet", "Senseless", "Sensible", "Serious", "Sharp",
            "Shining", "Shrewd", "Silent", "Silvery", "Slated",
            "Special", "Spirited", "Spiteful", "Splendid", "Sprightly",
            "Stalwart", "Steadfast", "Steel", "Steely", "Strange",
            "Strenuous", "Superb", "Supreme", "Surly", "Swift",
            "Timeless", "Treacherous", "Triumphant", "Truculent", "Unique",
            "Unreasonable", "Unseemly", "Unusual", "Unwise",
            "Unyielding", "Vast", "Venerable", "Vermillion", "Vicious",
            "Victorious", "Vigorous", "Virtuous", "Vital", "Vulgar",
            "Wayward", "Winsome", "Wicked", "Wild", "Witless",
            "Wondrous", "Zealous"
        };

        /// <summary>
        /// Jobs and units for the possessive template. Each entry is followed by an apostrophe-s,
        /// so "Captain" becomes "The Captain's ...", and a new entry has to read naturally in that
        /// form.
        /// </summary>
        static readonly List<string> jobList = new List<string> {
            "Apprentice", "Army", "Barkeeper", "Brigade", "Captain",
            "Cavalry", "Colonel", "Company", "Conscript", "Convoy",
            "Copperhead", "Doctor", "Draughtsman", "Engineer", "Ensign",
            "Farmer", "General", "Guard", "Gunsmith", "Infantry",
            "Legionnaire", "Lieutenant", "Lumberjack", "Machinist", "Major",
            "Mariner", "Mason", "Mercenary", "Militia", "Miner",
            "Nurse", "Officer", "Private", "Pugilist", "Quartermaster",
            "Rebel", "Recruit", "Regiment", "Sailor", "Scout",
            "Seamstress", "Sentry", "Sharpshooter", "Sniper", "Soldier",
            "Squadron", "Surgeon", "Volunteer", "Warrior", "Yankee",
            "Yellowbelly", "Zouave"
        };

        /// <summary>
        /// Nouns shared by all three templates, so every generated name ends with one of these
        /// entries. A word added here becomes available to every template at once.
        /// </summary>
        static readonly List<string> nounList = new List<string> {
            "Advance", "Advantage", "Affair", "Affirmation", "Agitation",
            "Ambition", "Ambush", "Approach", "Aspiration", "Artifice",
            "Assault", "Attack", "Barrage", "Bastion", "Battle",
            "Benefit", "Bind", "Blessing", "Bliss", "Blow",
            "Boon", "Brawl", "Break", "Breakdown", "Cabal",
            "Campaign", "Carnage", "Catastrophe", "Clash", "Comfort",
            "Commotion", "Concoction", "Conflict", "Conquest", "Conspiracy",
            "Contest", "Crusade", "Cyclone", "Debacle", "Deception",
            "Defense", "Deliberation", "Delight", "Demise", "Desire",
            "Destruction", "Device", "Dilemma", "Discipline", "Discontent",
            "Discord", "Distress", "Diversion", "Divide", "Dodge",
            "Dream", "Ecstasy", "Elation", "Encounter", "Endurance",
            "Engagement", "Enterprise", "Evasion", "Expectation", "Expectations",
            "Expedition", "Expertise", "Faith", "Feat", "Feint",
            "Folly", "Force", "Formation", "Formula", "Fortune",
            "Frenzy", "Frolic", "Fury", "Gain", "Gambit",
            "Gamble", "Game", "Grace", "Grief", "Gust",
            "Havoc", "Heart", "Heartache", "Hindrance", "Hoodwink",
            "Hope", "Impasse", "Improvement", "Incursion", "Indulgence",
            "Infamy", "Intent", "Intervention", "Intrigue", "Jaunt",
            "Journey", "Joy", "Jubilee", "Juggernaut", "Justice",
            "Lament", "Longshot", "Loophole", "Machination", "Maelstrom",
            "Maneuver ", "March", "Mastery", "Mayhem", "Means",
            "Medley", "Mess", "Method", "Mirage", "Misfortune",
            "Mission", "Movement", "Notion", "Nuisance", "Objective",
            "Onset", "Onslaught", "Operation", "Ordeal", "Overthrow",
            "Party", "Patrol", "Pattern", "Plan", "Plot",
            "Ploy", "Predicament", "Pride", "Problem", "Project",
            "Promise", "Proposition", "Prospect", "Punch", "Purpose",
            "Pursuit", "Quest", "Rage", "Rally", "Rapture",
            "Rebellion", "Rebound", "Rebuff", "Recipe", "Relic",
            "Resistance", "Resurgence", "Return", "Revelry", "Revenge",
            "Reverie", "Revival", "Reward", "Ruin", "Ruse",
            "Rush", "Satisfaction", "Scenario", "Scene", "Scheme",
            "Scramble", "Scrimmage", "Setback", "Setup", "Shift",
            "Shuffle", "Siege", "Skirmish", "Slam", "Solace",
            "Sorrow", "Sortie", "Soul", "Spread", "Storm",
            "Stratagem", "Strife", "Strike", "Stronghold", "Struggle",
            "Stunt", "Subterfuge", "Suffering", "Surge", "Sweep",
            "Tactic", "Tactics", "Target", "Task", "Tempest",
            "Thrashing", "Torment", "Trap", "Tribulation", "Triumph",
            "Trust", "Tumult", "Undertaking", "Unrest", "Upset",
            "Vengeance", "Venture", "Vexation", "Victory", "Volition",
            "Voyage", "Wind", "Whirlwind", "Will", "Woe",
            "Wonder", "Wrath"
        };

        /// <summary>
        /// Places for the "The {place} {noun}" template. Unlike the other lists, some entries
        /// contain spaces, so a name such as "The Baton Rouge Siege" can run to four words.
        /// </summary>
        static readonly List<string> placeList = new List<string> {
            "Alki", "Allegheny", "Anacostia", "Andover", "Arkwright",
            "Ashland", "Athens", "Atlanta", "Auburn", "Baldwin",
            "Baltimore", "Barbourville", "Baton Rouge", "Bedford", "Birmingham",
            "Bonanza", "Boonville", "Boston", "Brownsville", "Bull Run",
            "Burlington", "California", "Cape Hatteras", "Carthage", "Centerville",
            "Centralia", "Charleston", "Chesapeake", "Chickamauga", "Chippewa",
            "Columbus", "Cumberland", "Dalton", "Darbyton", "Decatur",
            "Deep Bottom", "Deerhead", "DeKalb", "Duwamish", "Fairview",
            "Flint", "Franklin", "Freeport", "Geneseo", "Georgetown",
            "Gettysburg", "Halifax", "Hanover", "Hartford", "Hoboken",
            "Horse Head", "Hudson", "Huntville", "Ilium", "Jackson",
            "Jamestown", "Kingston", "Kirkwood", "Lewisburg", "Lexington",
            "Lockport", "Longview", "Loveton", "Madison", "Manassas",
            "McCloud", "Memphis", "Middletown", "Milton", "Milwaukee",
            "Mine Creek", "Mohegan", "Mojave", "Monroe", "Montauk",
            "Montgomery", "Mount Vernon", "Murfreesboro", "Nashville", "North Bend",
            "Odessa", "Olympia", "Omaha", "Oxford", "Pawtucket",
            "Petersburg", "Philadelphia", "Portland", "Potsdam", "Poughkeepsie",
            "Prospect Creek", "Quinnipiac", "Raleigh", "Roanoke", "Rockpoint",
            "Roswell", "Ruby City", "Saginaw", "Salem", "Savannah",
            "Schenectady", "Seattle", "Sharpsburg", "Silver City", "Somerset",
            "Springfield", "St. Clair", "Stanwix", "Suffolk", "Susquehanna",
            "Talladega", "Tillamook", "Townsend", "Tulsa", "Utica",
            "Valverde", "Vegas", "Washington", "Westport", "White Hall",
            "Wickenburg", "Wilcox", "Williamsburg", "Wilmington", "Winchester",
            "Woonsocket", "Worcester", "Yorktown", "Ypsilanti"
        };

        /// <summary>
        /// Returns a freshly formatted name on every call. Nothing is cached or checked against
        /// earlier results, so repeated calls can produce the same name twice. C# evaluates
        /// arguments left to right, so in each template the first word is drawn before the noun.
        /// </summary>
        public static string Generate ()
        {
            // The drawn number selects the template: 1 picks the job form, 2 the adjective form,
            // and any other value falls through to the place form in the default branch.
            switch (random.NextInt (3)) {
                case 1:
                    // Example: drawing "Captain" and then "Gambit" gives "The Captain's Gambit".
                    return string.Format ("The {0}'s {1}", random.Choice (jobList), random.Choice (nounList));
                case 2:
                    // Example: drawing "Bold" and then "Ruse" gives "Bold Ruse". This is the only
                    // template without "The" in front.
                    return string.Format ("{0} {1}", random.Choice (adjectiveList), random.Choice (nounList));
                default:
                    // Example: drawing "Gettysburg" and then "Siege" gives "The Gettysburg Siege".
                    // This branch handles 0 and any value other than 1 or 2.
                    return string.Format ("The {0} {1}", random.Choice (placeList), random.Choice (nounList));
            }
        }
    }
}
