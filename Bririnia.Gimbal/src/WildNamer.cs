/*
 * Generates random display text: comic names built from weighted word lists, letter-and-number
 * ship designations, carrier names paired with a gender, canned chat lines, gender pronouns, and
 * invented pronounceable words. Each picker builds a fresh List<string> on every call, treats
 * repeated entries as weights, and returns one element chosen by Utility.Random.Next_i with bounds
 * 0 and Count - 1. GetRandomName combines GetAdjective, GetNoun, GetFancyNoun and GetWordoid.
 * GetNoun always appends nine fresh wordoids. Unless told not to, GetAdjective appends entries
 * built from GetNoun and from the non-recursive GetAdjective(true). GetWordoid chains GetSyllable,
 * GetConsonant and GetVowel, passing the last piece emitted into the next pick, and no state other
 * than what Utility holds survives between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// This class allows us to generate completely bizzare, but mostly pronounceable, words given random time and compute
    /// </summary>
    public sealed class WildNamer
    {
        /// <summary>
        /// Builds the name in two stages: a body chosen by a cascade of Utility.Chance tests, then
        /// an optional title prefix chosen by a second cascade. In each cascade a test is evaluated
        /// only when every earlier test in it returned false, so the argument passed to Chance is
        /// not the overall share of its branch; the final body branch runs only after five failed
        /// tests. Example trace: the first test fails, the adjective-noun test passes giving 'Feral
        /// Toad', and the first prefix test passes, so 'The Feral Toad' is returned.
        /// </summary>
        public static string GetRandomName()
        {
            // The empty starting value never reaches the prefix stage, because the if/else chain
            // below ends in an unconditional else, so every path assigns s before it is used.
            string s = "";

            // Body made of one invented word from GetWordoid, for example 'Bamwoy'. This is the
            // only body form that takes no entry from the fixed word lists, and it is tried first,
            // before any list is built.
            if (Utility.Chance(0.1f))
            {
                s = GetWordoid();
            }
            else if (Utility.Chance(0.8f))
            {
                // Adjective and noun joined by one space. Either picker can return several words,
                // such as a compound adjective 'Sweaty yet Regal' or a noun like 'Drill Sergeant',
                // so this branch can produce four or more words even though it has the simplest
                // shape.
                s = GetAdjective() + " " + GetNoun();
            }
            else if (Utility.Chance(0.002f))
            {
                // Bare adjective with no noun. It is reached only after the wordoid and
                // adjective-noun tests have both failed, and because GetAdjective() allows
                // compound entries the result can still be a phrase such as 'Toad Faced'.
                s = GetAdjective();
            }
            else if (Utility.Chance(0.02f))
            {
                // GetFancyNoun builds every one of its templates before picking one, so this
                // branch costs far more than the others: one call runs GetNoun 32 times, counting
                // the four adjective templates that call GetAdjective, and each of those GetNoun
                // calls also generates nine wordoids.
                s = GetFancyNoun();
            }
            else if (Utility.Chance(0.5f))
            {
                // Two nouns from independent GetNoun calls, for example 'Lobster Pilot'. Nothing
                // compares the two picks, so both can be the same word, such as 'Bear Bear', and
                // heavily weighted nouns make such repeats more frequent.
                s = GetNoun() + " " + GetNoun();
            }
            else
            {
                // Fallback when all five earlier body tests failed: an adjective followed by two
                // independent nouns, for example 'Rabid Bear Lawyer'. Like every other branch, it
                // assigns s, so the prefix stage below always has a non-empty body to work with.
                s = GetAdjective() + " " + GetNoun() + " " + GetNoun();
            }
            // Prefix stage. Every branch returns straight away, so at most one prefix is applied,
            // and the chain ends with a plain return of s, so a name can also have none. Each
            // prefix carries its own trailing space before the body.
            if (Utility.Chance(0.1f))
            {
                // 'The ' is tested first. The prefix is prepended without looking at s, so
                // invented words and compound nouns such as 'Toad of The Sea' get the same
                // prefixes as plain adjective-noun bodies, for example 'The Toad of The Sea'.
                return "The " + s;
            }
            else if (Utility.Chance(0.02f))
            {
                // The title prefixes keep their period and add a space, giving forms such as 'Dr.
                // Feral Toad'. Each of them is tested only after every earlier prefix test has
                // failed, in the order 'The ', 'Mr. ', 'Dr. ', 'Mrs. ', 'That ', 'Dat '.
                return "Mr. " + s;
            }
            else if (Utility.Chance(0.02f))
            {
                return "Dr. " + s;
            }
            else if (Utility.Chance(0.005f))
            {
                return "Mrs. " + s;
            }
            else if (Utility.Chance(0.02f))
            {
                return "That " + s;
            }
            else if (Utility.Chance(0.005f))
            {
                return "Dat " + s;
            }
            else return s;
        }
        /// <summary>
        /// Returns one noun-like phrase from a list rebuilt from scratch on every call. An entry
        /// added several times is picked in proportion to its copies: a word listed four times
        /// comes up four times as often as one listed once. Some entries contain spaces ('Hot
        /// Shot', 'Space Marine') or punctuation ('Ne'er-do-well', 'Co-ed'), so callers must not
        /// assume a single word. The last nine entries are fresh GetWordoid results, so every call
        /// runs the wordoid generator nine times, whichever entry is finally returned.
        /// </summary>
        static string GetNoun()
        {
            // A local list means the method holds no shared state between calls and needs no
            // locking around the list, but it also means the whole list is allocated and filled on
            // every call. GetFancyNoun and the compound branch of GetAdjective call this method
            // many times per invocation, so the cost multiplies there.
            List<string> nouns = new List<string>();
            nouns.Add("Dude");
            nouns.Add("Shooter");
            nouns.Add("Bro");
            nouns.Add("Dad");
            nouns.Add("Man");
            nouns.Add("Clown");
            nouns.Add("Juggalo");
            nouns.Add("Crab");
            nouns.Add("Bird");
            nouns.Add("Sapien");
            nouns.Add("Grandma");
            nouns.Add("Hot Shot");
            nouns.Add("Vagrant");
            nouns.Add("Snowman");
            nouns.Add("Pig");
            nouns.Add("Bear");
            // 'Man' occurs here for the second time. No de-duplication step runs before the pick,
            // so every repeat anywhere in the list simply adds one unit of weight to that word.
            nouns.Add("Man");
            nouns.Add("Picard");
            nouns.Add("Fury");
            nouns.Add("Boy");
            nouns.Add("Brougham");
            nouns.Add("Brute");
            nouns.Add("Employee");
            nouns.Add("Ship Flyer");
            nouns.Add("Exploder");
            nouns.Add("Allah");
            nouns.Add("Kebap");
            nouns.Add("Killer");
            // Four consecutive 'Robot' entries give it weight four in this block. A single further
            // copy appears later in the list, so the word's total weight is five.
            nouns.Add("Robot");
            nouns.Add("Robot");
            nouns.Add("Robot");
            nouns.Add("Robot");
            // Six consecutive 'Burglar' entries give that word six times the weight of a single
            // entry. The similar-looking entry that follows is a different string and counts as
            // its own entry with weight one.
            nouns.Add("Burglar");
            nouns.Add("Burglar");
            nouns.Add("Burglar");
            nouns.Add("Burglar");
            nouns.Add("Burglar");
            nouns.Add("Burglar");
            nouns.Add("Gurglar");
            nouns.Add("Thrower");
            nouns.Add("God");
            nouns.Add("Umpire");
            nouns.Add("Male");
            nouns.Add("Gamer");
            nouns.Add("Animal");
            nouns.Add("Dog");
            nouns.Add("Killa");
            nouns.Add("Person");
            nouns.Add("Dawg");
            nouns.Add("King");
            nouns.Add("Expert");
            nouns.Add("Juggler");
            nouns.Add("Player");
            nouns.Add("Juggalette");
            nouns.Add("Murderer");
            nouns.Add("Shouter");
            nouns.Add("Hollerer");
            nouns.Add("Technician");
            nouns.Add("Firefighter");
            nouns.Add("Fighter");
            nouns.Add("Speaker");
            nouns.Add("Lobster");
            nouns.Add("Strangler");
            nouns.Add("Pal");
            nouns.Add("Enthusiast");
            nouns.Add("Champion");
            nouns.Add("Surfer");
            nouns.Add("Blog Reader");
            nouns.Add("Criminal");
            nouns.Add("Grandpa");
            nouns.Add("Uncle");
            nouns.Add("Mom");
            nouns.Add("Accountant");
            nouns.Add("Winner");
            nouns.Add("Drill Sergeant");
            nouns.Add("Sergeant");
            nouns.Add("Drill Sergeant");
            nouns.Add("Dave");
            nouns.Add("Mingler");
            nouns.Add("Friend");
            nouns.Add("Comrade");
            nouns.Add("Ally");
            nouns.Add("Umpire");
            nouns.Add("Admiral");
            nouns.Add("Highschooler");
            nouns.Add("Corpse");
            nouns.Add("Zombie");
            nouns.Add("Vampire");
            nouns.Add("Monster");
            nouns.Add("Manager");
            nouns.Add("Being");
            nouns.Add("Manager");
            nouns.Add("Toilet");
            nouns.Add("Life Form");
            nouns.Add("Humanoid");
            nouns.Add("Otter");
            nouns.Add("Minx");
            nouns.Add("Demigod");
            nouns.Add("Satan");
            nouns.Add("Walrus");
            nouns.Add("Stunter");
            nouns.Add("Hair Stylist");
            nouns.Add("Programmer");
            nouns.Add("Nerd");
            nouns.Add("Grumbler");
            nouns.Add("Entity");
            nouns.Add("Hobo");
            nouns.Add("Bum");
            nouns.Add("Master");
            nouns.Add("Geek");
            nouns.Add("Benefactor");
            nouns.Add("Accomplice");
            nouns.Add("Lawyer");
            nouns.Add("Attorney");
            nouns.Add("Brother");
            nouns.Add("Sister");
            nouns.Add("Stepmom");
            nouns.Add("Girlfriend");
            nouns.Add("Boyfriend");
            nouns.Add("Lady");
            nouns.Add("Woman");
            nouns.Add("Lion");
            nouns.Add("Tiger");
            nouns.Add("Cat");
            nouns.Add("Elephant");
            nouns.Add("Rhino");
            nouns.Add("Terrorist");
            nouns.Add("Extremist");
            nouns.Add("Felon");
            nouns.Add("Plesiosaur");
            nouns.Add("Dino");
            nouns.Add("Coyote");
            nouns.Add("Wildebeest");
            nouns.Add("Beast");
            nouns.Add("Leprechaun");
            nouns.Add("Stegasaurus");
            nouns.Add("Rhinoceraptor");
            nouns.Add("Raptor");
            nouns.Add("Libertarian");
            nouns.Add("Anarchist");
            nouns.Add("Science Man");
            nouns.Add("Teacher");
            nouns.Add("Stewardess");
            nouns.Add("Liberal");
            nouns.Add("Conservative");
            nouns.Add("Horse");
            nouns.Add("Strumpet");
            nouns.Add("Carl");
            nouns.Add("Loaf");
            nouns.Add("Goat");
            nouns.Add("Boar");
            nouns.Add("Chicken");
            nouns.Add("Burger");
            nouns.Add("Brewer");
            nouns.Add("Alchemist");
            nouns.Add("Digger");
            nouns.Add("Weeaboo");
            nouns.Add("Mugger");
            
            nouns.Add("Koala");
            nouns.Add("Sloth");
            nouns.Add("Buffalo");

            nouns.Add("Demon");
            nouns.Add("Devil");
            
            nouns.Add("Snake");
            nouns.Add("Fish");
            nouns.Add("Shark");
            nouns.Add("Stingray");
            nouns.Add("Car");
            nouns.Add("Fungus");
            nouns.Add("Sack");
            nouns.Add("Infection");
            nouns.Add("Cow");
            nouns.Add("Beetle");
            nouns.Add("Fly");
            nouns.Add("Bee");
            nouns.Add("Bumblebee");
            nouns.Add("Cricket");
            nouns.Add("Stallion");
            nouns.Add("Nematode");
            nouns.Add("Ameoba");
            nouns.Add("Virus");
            nouns.Add("Slayer");
            nouns.Add("Kitten");
            nouns.Add("Puppy");
            nouns.Add("Bunny");
            nouns.Add("Tickler");
            nouns.Add("Salad");
            nouns.Add("Gangster");
            nouns.Add("Cannibal");
            nouns.Add("Tease");
            nouns.Add("Omnivore");
            nouns.Add("Herbivore");
            nouns.Add("Vegan");
            nouns.Add("Fruitarian");
            nouns.Add("Vegitarian");
            nouns.Add("Aphid");
            nouns.Add("Poet");
            nouns.Add("Griffon");
            nouns.Add("Bison");
            nouns.Add("Buffalo");
            nouns.Add("Coach");
            nouns.Add("Butt");
            nouns.Add("Bastard");
            nouns.Add("Cop");
            // Two Add calls share this line. Each still contributes exactly one entry, so placing
            // several calls on one line changes nothing about weighting or order.
            nouns.Add("Country Boy"); nouns.Add("Politician");
            nouns.Add("President");
            nouns.Add("Governor");
            nouns.Add("Mayor");
            nouns.Add("CEO");
            nouns.Add("CFO");
            nouns.Add("CTO");
            nouns.Add("Loner");
            nouns.Add("Gunman");
            nouns.Add("Combater");
            nouns.Add("Combatant");
            nouns.Add("Adversary");
            nouns.Add("Loner");
            nouns.Add("Spy");
            nouns.Add("Infiltrator");
            nouns.Add("Wrestler");
            nouns.Add("Gunner");
            nouns.Add("Assailant");
            nouns.Add("Assassin");
            nouns.Add("Perpetrator");
            nouns.Add("Traitor");
            nouns.Add("Spy");
            nouns.Add("Winston");
            nouns.Add("Rodent");
            nouns.Add("Rat");
            nouns.Add("Pigeon");
            nouns.Add("Stranger");
            nouns.Add("Genius");
            nouns.Add("Pro");
            nouns.Add("Engineer");
            nouns.Add("Doctor");
            nouns.Add("Finalist");
            nouns.Add("Combatter");
            nouns.Add("Chester");
            nouns.Add("Ape");
            nouns.Add("Alcoholic");
            nouns.Add("Zombie");
            nouns.Add("Pirate");
            nouns.Add("Ninja");
            nouns.Add("Thespian");
            nouns.Add("Captain");
            nouns.Add("Admiral");
            nouns.Add("Doctor");
            nouns.Add("Surgeon");
            nouns.Add("President");
            nouns.Add("Prime Minister");
            nouns.Add("Czar");
            nouns.Add("Viking");
            nouns.Add("Warrior");
            nouns.Add("Brotha");
            nouns.Add("Sista");
            // Four 'Soldier' entries here and one more later give that word weight five. The
            // 'Trooper' block right after has four entries and one more later, also weight five.
            nouns.Add("Soldier");
            nouns.Add("Soldier");
            nouns.Add("Soldier");
            nouns.Add("Soldier");
            nouns.Add("Trooper");
            nouns.Add("Trooper");
            nouns.Add("Trooper");
            nouns.Add("Trooper");
            nouns.Add("Ranger");
            nouns.Add("Gypsy");
            nouns.Add("Traveller");
            nouns.Add("Nomad");
            nouns.Add("Hiker");
            nouns.Add("Pilot");
            nouns.Add("Flyer");
            nouns.Add("Jockey");
            nouns.Add("Driver");
            nouns.Add("Explorer");
            nouns.Add("Professor");
            nouns.Add("Student");
            nouns.Add("Ombudsman");
            nouns.Add("Delegate");
            nouns.Add("Congressman");
            nouns.Add("Congresswoman"); nouns.Add("Congressperson");
            nouns.Add("Cabinet Member");
            nouns.Add("Ruler");
            nouns.Add("King");
            nouns.Add("Dutchess");
            nouns.Add("Squire");
            nouns.Add("Native");
            nouns.Add("Fraud");
            nouns.Add("Criminal");
            nouns.Add("Mastermind");
            nouns.Add("Kingpin");
            nouns.Add("Boss");
            nouns.Add("Honcho");
            nouns.Add("Extremist");
            nouns.Add("Terrorist");
            nouns.Add("Counterterrorist");
            nouns.Add("Bird");
            nouns.Add("Hot Shot");
            nouns.Add("Troublemaker");
            nouns.Add("Hooligan");
            nouns.Add("Hooligan");
            nouns.Add("Hoon");
            nouns.Add("Rogue");
            nouns.Add("Spy");
            nouns.Add("Agent");
            
            // Ten copies of 'Player' in a row. Together with the earlier single entry the word has
            // weight eleven, among the heaviest in the list. 'Player' is also weighted five among
            // the adjectives, so an adjective-noun body can come out as 'Player Player'.
            nouns.Add("Player");
            nouns.Add("Player");
            nouns.Add("Player");
            nouns.Add("Player");
            nouns.Add("Player");
            nouns.Add("Player");
            nouns.Add("Player");
            nouns.Add("Player");
            nouns.Add("Player");
            nouns.Add("Player");


            // Five more 'Gamer' entries. With its two single entries elsewhere in the list,
            // 'Gamer' reaches weight seven.
            nouns.Add("Gamer");
            nouns.Add("Gamer");
            nouns.Add("Gamer");
            nouns.Add("Gamer");
            nouns.Add("Gamer");

            // Three more 'Person' entries. With the two singles elsewhere in the list, 'Person'
            // reaches weight five.
            nouns.Add("Person");
            nouns.Add("Person");
            nouns.Add("Person");

            nouns.Add("User");
            nouns.Add("Guy");
            nouns.Add("Gal");

            nouns.Add("Horse");
            nouns.Add("Bird");
            nouns.Add("Lion");
            nouns.Add("Bear");
            nouns.Add("Dog");
            nouns.Add("Wolf");
            nouns.Add("Cat");
            nouns.Add("Kitty");
            nouns.Add("Kitten");
            nouns.Add("Zebra");
            nouns.Add("Marmoset");
            nouns.Add("Koala Bear");
            nouns.Add("Kangaroo");
            nouns.Add("Wombat");
            nouns.Add("Weeaboo");

            // 'King' is added three times here. Together with its two earlier single entries it
            // reaches weight five, compared with one each for 'Prince' and 'Princess' just below.
            nouns.Add("King");
            nouns.Add("King");
            nouns.Add("King");

            nouns.Add("Prince");
            nouns.Add("Princess");

            nouns.Add("Dictator");
            nouns.Add("Knight");
            nouns.Add("Revolutionary");
            nouns.Add("Gangster");
            nouns.Add("Goof Ball");
            nouns.Add("Wildabeest");
            nouns.Add("Canadian");

            nouns.Add("Roody Poo");
            nouns.Add("Candy Eater");
            nouns.Add("Bunny");

            nouns.Add("Experiment");
            nouns.Add("Abomination");
            nouns.Add("Thinker");
            nouns.Add("Trooper");

            // Gentleman, Lady, Lass and Lad are each added in blocks of three or four. 'Lady' also
            // has an earlier single entry, giving it weight five, while Gentleman has four, and
            // Lass and Lad have three each.
            nouns.Add("Gentleman");
            nouns.Add("Gentleman");
            nouns.Add("Gentleman");
            nouns.Add("Gentleman");

            nouns.Add("Lady");
            nouns.Add("Lady");
            nouns.Add("Lady");
            nouns.Add("Lady");

            nouns.Add("Lass");
            nouns.Add("Lass");
            nouns.Add("Lass");

            nouns.Add("Lad");
            nouns.Add("Lad");
            nouns.Add("Lad");

            nouns.Add("Aristocrat");
            nouns.Add("Senator");
            nouns.Add("Ape");
            nouns.Add("Actor");
            nouns.Add("Plumber");
            nouns.Add("Hedgehog");
            nouns.Add("Bandicoot");
            nouns.Add("Kumquat");
            nouns.Add("Jockey");
            nouns.Add("Bird");
            nouns.Add("Dancer");
            nouns.Add("Stomper");
            nouns.Add("Officer");
            nouns.Add("Padre");
            nouns.Add("Brain");
            nouns.Add("Captain");
            nouns.Add("Genius");
            nouns.Add("Student");
            nouns.Add("Lawyer");
            nouns.Add("Doctor");
            nouns.Add("Cosmonaut");
            nouns.Add("Astronaut");
            nouns.Add("Sailor");
            nouns.Add("Airman");
            nouns.Add("Airwoman");
            nouns.Add("Squirrel");
            nouns.Add("Chipmunk");
            nouns.Add("Marmot");
            nouns.Add("Bandit");
            nouns.Add("Warrior");
            nouns.Add("Adversary");
            nouns.Add("Operator");
            nouns.Add("Technician");
            nouns.Add("Animal");
            nouns.Add("Human");
            nouns.Add("Co-ed");
            nouns.Add("Goof Ball");
            nouns.Add("Tart");
            nouns.Add("Sociopath");
            // 'Killer' and 'Murderer' alternate five times each. Counting their other entries in
            // the list, 'Killer' reaches weight seven and 'Murderer' weight six.
            nouns.Add("Killer");
            nouns.Add("Murderer");
            nouns.Add("Killer");
            nouns.Add("Murderer");
            nouns.Add("Killer");
            nouns.Add("Murderer");
            nouns.Add("Killer");
            nouns.Add("Murderer");
            nouns.Add("Killer");
            nouns.Add("Murderer");
            
            // Three Add calls on one line give 'Clown' three entries here. With its two other
            // singles in the list its weight is five.
            nouns.Add("Clown"); nouns.Add("Clown"); nouns.Add("Clown");
            nouns.Add("Sorcerer");
            nouns.Add("Witch");
            nouns.Add("Wizard");
            nouns.Add("Necromancer");
            nouns.Add("Dragon");
            nouns.Add("Reptile");
            nouns.Add("Lizard");
            nouns.Add("Dino");
            nouns.Add("Dinosaur");
            nouns.Add("Raptor");
            nouns.Add("Brontosaurus");
            nouns.Add("Tyrannosaur");
            nouns.Add("Predator"); nouns.Add("Predator");
            nouns.Add("Beast");
            nouns.Add("Monster");
            nouns.Add("Master");
            nouns.Add("Creeper");
            nouns.Add("Lurker");
            nouns.Add("Lumberjack");
            nouns.Add("Fish");
            nouns.Add("Shark");
            nouns.Add("Whale");
            nouns.Add("Flyer");
            nouns.Add("Ne'er-do-well");
            nouns.Add("Puncher");
            nouns.Add("Boxer");
            nouns.Add("Ninja");
            nouns.Add("Samurai");
            nouns.Add("Admiral");
            nouns.Add("Winner");
            nouns.Add("Loser");

            // 'Friend' is added four times in a row. With its singles elsewhere its weight is six,
            // while 'Enemy' just above appears once.
            nouns.Add("Enemy");
            nouns.Add("Friend");
            nouns.Add("Friend");
            nouns.Add("Friend");
            nouns.Add("Friend");

            nouns.Add("Foe");
            nouns.Add("Teammate");
            nouns.Add("Spy");
            nouns.Add("Engineer");
            nouns.Add("Programmer");
            nouns.Add("CEO");
            nouns.Add("Hunter");
            nouns.Add("Pro");
            nouns.Add("Strangler");
            nouns.Add("Strangler");
            nouns.Add("Strangler");
            nouns.Add("Old Coot");
            nouns.Add("Stranger");
            nouns.Add("Colleague");
            nouns.Add("Sapien");
            nouns.Add("Humanoid");
            nouns.Add("Creature");
            nouns.Add("Vagary");
            nouns.Add("Brute");
            nouns.Add("Trickster");
            nouns.Add("Criminal");
            nouns.Add("Felon");
            nouns.Add("Machine");
            nouns.Add("Chipmunk");
            nouns.Add("Bunny");
            nouns.Add("Newt");
            nouns.Add("Pirate"); nouns.Add("Pirate");
            nouns.Add("Lowlife");
            nouns.Add("Scoundrel");
            nouns.Add("Gangster");
            nouns.Add("Devil");
            nouns.Add("Dog");
            nouns.Add("Thespian");
            nouns.Add("Dude");
            nouns.Add("Troll"); nouns.Add("Troll");
            nouns.Add("Orge");
            nouns.Add("Bumblebee");
            nouns.Add("Mantis");
            nouns.Add("Grasshopper");
            nouns.Add("Bee");
            nouns.Add("Eagle");
            nouns.Add("Bird");
            nouns.Add("Frog");
            // Four 'Toad' entries on one line, its only occurrences, so 'Toad' has weight four.
            nouns.Add("Toad"); nouns.Add("Toad"); nouns.Add("Toad"); nouns.Add("Toad");
            nouns.Add("Cat");
            nouns.Add("Kitty");
            nouns.Add("Kitten");
            nouns.Add("Dog");
            nouns.Add("Hound");
            nouns.Add("Biter");
            nouns.Add("Bear");
            nouns.Add("Wolf");
            nouns.Add("Coyote");
            nouns.Add("Fox");
            nouns.Add("Moose");
            nouns.Add("Whale");
            nouns.Add("Orca");
            nouns.Add("Wildabeest");
            nouns.Add("Wallaby");
            nouns.Add("Tigress");
            nouns.Add("Tiger");
            nouns.Add("Lion");
            nouns.Add("Lioness");
            nouns.Add("Elephant");
            nouns.Add("Rhino");
            nouns.Add("Raptor");
            nouns.Add("Hawk");
            nouns.Add("Falcon");
            nouns.Add("Vulture");
            nouns.Add("Spider");
            nouns.Add("Scorpion");
            nouns.Add("Shark");
            nouns.Add("Fish");
            nouns.Add("Trout");
            nouns.Add("Wizard");
            nouns.Add("Sorcerer");
            nouns.Add("Witch");
            nouns.Add("Winner");
            nouns.Add("Hulk");
            nouns.Add("Hustler");
            nouns.Add("Artist");

            // Four more 'Bear' entries. Together with three single entries earlier, 'Bear' reaches
            // weight seven. 'Koala Bear' is a separate string and does not add to this count.
            nouns.Add("Bear");
            nouns.Add("Bear");
            nouns.Add("Bear");
            nouns.Add("Bear");

            nouns.Add("Traveler");
            nouns.Add("Lover");
            nouns.Add("Android");
            nouns.Add("Robot");
            nouns.Add("Employee");
            nouns.Add("Soldier");
            nouns.Add("Airman");
            nouns.Add("Aviator"); nouns.Add("Aviator"); nouns.Add("Pilot"); nouns.Add("Pilot"); nouns.Add("Pilot");
            nouns.Add("Flyer"); nouns.Add("Flyer");
            // Three more 'Bird' entries on one line. With its five singles elsewhere, 'Bird' ends
            // up with weight eight. The lines just above bring 'Pilot' and 'Flyer' to weight four
            // each.
            nouns.Add("Bird"); nouns.Add("Bird"); nouns.Add("Bird");
            nouns.Add("Cheetah");
            nouns.Add("Sloth");
            nouns.Add("Giant Sloth");
            nouns.Add("Mastadon");
            nouns.Add("Swimmer");
            nouns.Add("Snake");
            nouns.Add("Reptile");
            nouns.Add("Amphibian");
            nouns.Add("Marsupial");
            // Five 'Mammal' entries on one line, its only occurrences, so 'Mammal' has weight
            // five.
            nouns.Add("Mammal"); nouns.Add("Mammal"); nouns.Add("Mammal"); nouns.Add("Mammal"); nouns.Add("Mammal");
            nouns.Add("Crab");
            nouns.Add("Lobster");
            nouns.Add("Slug");
            nouns.Add("Jellyfish");
            nouns.Add("Rockstar");
            nouns.Add("Musician");
            nouns.Add("Criminal");
            nouns.Add("Convict");
            nouns.Add("Captain");
            nouns.Add("General");
            nouns.Add("Civilian");
            nouns.Add("Citizen");
            nouns.Add("Dunker");
            nouns.Add("Stomper");
            nouns.Add("Fairy");
            nouns.Add("Nymph");
            nouns.Add("Goat Man");
            nouns.Add("Bruiser");
            nouns.Add("Cronie");
            nouns.Add("Leader");
            nouns.Add("CEO");
            nouns.Add("President");
            nouns.Add("Czar");
            nouns.Add("Emperor");
            nouns.Add("Pharaoh");
            nouns.Add("Student");
            nouns.Add("Operator");
            nouns.Add("Specialist");
            nouns.Add("Surgeon");
            nouns.Add("Doctor");
            nouns.Add("Surgeon");
            nouns.Add("Master");
            nouns.Add("Hunter");
            nouns.Add("Insect");
            // Three 'Animal' entries on one line. With two earlier singles, 'Animal' reaches
            // weight five.
            nouns.Add("Animal"); nouns.Add("Animal"); nouns.Add("Animal");
            nouns.Add("Youth");
            nouns.Add("Teenager");
            nouns.Add("Kumquat");
            // Four 'Beast' entries on one line. With two earlier singles, 'Beast' reaches weight
            // six.
            nouns.Add("Beast"); nouns.Add("Beast"); nouns.Add("Beast"); nouns.Add("Beast");
            nouns.Add("Person");
            nouns.Add("Lord");
            nouns.Add("Fighter");
            nouns.Add("Spy");
            nouns.Add("Sniper");
            nouns.Add("Constable");
            nouns.Add("Brain");
            nouns.Add("Squid");
            nouns.Add("Savant");
            nouns.Add("God");
            nouns.Add("Force");
            nouns.Add("Wingman");
            nouns.Add("Dunker");
            nouns.Add("Contrarian");
            nouns.Add("Fruitarian");
            nouns.Add("Vegetarian");
            nouns.Add("Carnivore");
            nouns.Add("Herbivore");
            nouns.Add("Dicot");
            nouns.Add("Monocot");
            nouns.Add("Species");
            nouns.Add("Treasurer");
            nouns.Add("Bud");
            nouns.Add("Buddy");
            nouns.Add("Samurai");
            nouns.Add("Predecessor");
            nouns.Add("Grandad");
            nouns.Add("Luigi");
            nouns.Add("Bohemian");
            nouns.Add("Guy");
            nouns.Add("Gal");
            nouns.Add("Hombre");
            nouns.Add("Majician");
            nouns.Add("Comedian");
            nouns.Add("Stoner");
            nouns.Add("Hippy");
            nouns.Add("Communist");
            nouns.Add("Socialist");
            nouns.Add("Republican");
            nouns.Add("Environmentalist");
            nouns.Add("Puritan");
            nouns.Add("Native");
            nouns.Add("Survivor");
            nouns.Add("Hero");
            nouns.Add("Heretic");
            nouns.Add("Rebel");
            nouns.Add("Insurgent");
            nouns.Add("Guerilla");
            nouns.Add("Ape");
            nouns.Add("Orangutan");
            nouns.Add("Chimp");
            nouns.Add("Chimpanzee");
            nouns.Add("Battler");
            nouns.Add("Addict");
            nouns.Add("Vagrant");
            nouns.Add("Bum");
            nouns.Add("Farmer");
            nouns.Add("Llama");
            nouns.Add("Alpaca");
            nouns.Add("Singer");
            nouns.Add("Canine");
            nouns.Add("Feline");
            nouns.Add("Being");
            nouns.Add("Creature");
            nouns.Add("Crusader");
            nouns.Add("Seaman");
            nouns.Add("Swinger");
            nouns.Add("Scotsman");
            nouns.Add("Alchemist");
            nouns.Add("Cobbler");
            nouns.Add("Blacksmith");
            nouns.Add("Beautician");
            nouns.Add("Plumber");
            nouns.Add("Electrician");
            nouns.Add("Architect");
            nouns.Add("Firefighter");
            nouns.Add("Police Officer");
            nouns.Add("Cop");
            nouns.Add("Dog");
            nouns.Add("Cat");
            nouns.Add("Messiah");
            nouns.Add("Prophet");
            nouns.Add("Engineer");
            nouns.Add("Foreman");
            nouns.Add("Boss");
            nouns.Add("Gangster");
            nouns.Add("Capo");
            nouns.Add("Don");
            nouns.Add("Dingo");
            nouns.Add("Wombat");
            nouns.Add("Honey Badger");
            nouns.Add("Pelican");
            nouns.Add("Penguin");
            nouns.Add("Beest");
            nouns.Add("Sapien");
            nouns.Add("Caveman");
            nouns.Add("Cavewoman");
            nouns.Add("Cave Kid");
            nouns.Add("Neanderthal");
            nouns.Add("Loaf");
            nouns.Add("Ringleader");
            nouns.Add("Blonde");
            nouns.Add("Brunette");
            nouns.Add("Dragon");
            nouns.Add("Scorpion");
            nouns.Add("Kraken");
            nouns.Add("Sea Creature");
            nouns.Add("Megladon");
            nouns.Add("Shark");
            nouns.Add("Pterodactyl");
            nouns.Add("Trout");
            nouns.Add("Spectator");
            nouns.Add("Fan");
            nouns.Add("Fanatic");
            nouns.Add("Alter Ego");
            nouns.Add("Salesman");
            nouns.Add("Sultan");
            nouns.Add("Juggernaut");
            nouns.Add("Daredevil");
            nouns.Add("Entrepreneur");
            nouns.Add("Investor");
            nouns.Add("Stakeholder");
            nouns.Add("Third Party");
            nouns.Add("Shopaholic");
            nouns.Add("Chocoholic");
            nouns.Add("Alcoholic");
            nouns.Add("Horseaholic");
            nouns.Add("Instigator");
            nouns.Add("Mad Dog");
            nouns.Add("Bastard");
            nouns.Add("Bloke");
            nouns.Add("Tyke");
            nouns.Add("Surprise");
            nouns.Add("Eater");
            nouns.Add("Biter");
            nouns.Add("Chomper");
            nouns.Add("Downloader");
            nouns.Add("Surfer");
            nouns.Add("Stoner");
            nouns.Add("Gambler");
            nouns.Add("Fruit");
            nouns.Add("Freshman");
            nouns.Add("Sophomore");
            nouns.Add("Junior");
            nouns.Add("Senior");
            nouns.Add("Senior Citizen");
            nouns.Add("Jester");
            nouns.Add("Cowboy");
            nouns.Add("Squire");
            nouns.Add("Clown");
            nouns.Add("Dumpling");
            nouns.Add("Crumb Cake");
            nouns.Add("Cardholder");
            nouns.Add("Client");
            nouns.Add("Detector");
            nouns.Add("Detective");
            nouns.Add("Antibody");
            nouns.Add("Californian");
            nouns.Add("Mountee");
            nouns.Add("Ranger");
            nouns.Add("Commando");
            nouns.Add("Cult Leader");
            nouns.Add("Dear");
            nouns.Add("Punk");
            nouns.Add("Hoon");
            nouns.Add("Lolligagger");
            nouns.Add("Nun");
            nouns.Add("Monk");
            nouns.Add("Reckoner");
            nouns.Add("Baller");
            nouns.Add("Thug");
            nouns.Add("Woodpecker");
            nouns.Add("Expressionist");
            nouns.Add("Emo Kid");
            nouns.Add("Fellow");
            nouns.Add("Fella");
            nouns.Add("Feller");
            nouns.Add("Strumpet");
            nouns.Add("Ant");
            nouns.Add("Floozy");
            nouns.Add("Squirrel");
            nouns.Add("Kisser");
            nouns.Add("Malamute");
            nouns.Add("Savior");
            nouns.Add("Furry");
            nouns.Add("Renegade");
            nouns.Add("Failure");
            nouns.Add("Grouch");
            nouns.Add("Dink");
            nouns.Add("Dork");
            nouns.Add("Dueller");
            nouns.Add("Trainee");
            nouns.Add("Elitist");
            nouns.Add("Zombie");
            nouns.Add("Werewolf");
            nouns.Add("Werebeast");
            nouns.Add("Jackalope");
            nouns.Add("Foreigner");
            nouns.Add("Naysayer");
            nouns.Add("Doll");
            nouns.Add("Bombardier");
            nouns.Add("Grenadier");
            nouns.Add("Nudist");
            nouns.Add("Survivor");
            nouns.Add("Weirdo");
            nouns.Add("Hellspawn");
            nouns.Add("Spawn");
            nouns.Add("Bomber");
            nouns.Add("Dolphin");
            nouns.Add("Guppy");
            nouns.Add("Contrarian");
            nouns.Add("Advocate");
            nouns.Add("Lobbyist");
            nouns.Add("Killer");
            nouns.Add("Simpleton");
            nouns.Add("Tailor");
            nouns.Add("Groupie");
            nouns.Add("Professor");
            nouns.Add("Transient");
            nouns.Add("Freak");
            nouns.Add("Temptress");
            nouns.Add("Performer");
            nouns.Add("Entertainer");
            nouns.Add("Butt");
            nouns.Add("Badass");
            nouns.Add("Mugger");
            nouns.Add("Cow");
            nouns.Add("Racer");
            nouns.Add("Robber");
            nouns.Add("Englishman");
            nouns.Add("Assailant");
            nouns.Add("Assassin");
            nouns.Add("Newb");
            nouns.Add("Newbie");
            nouns.Add("Noob");
            nouns.Add("Fuck");
            nouns.Add("Nincompoop");
            nouns.Add("Kicker");
            nouns.Add("Runner");
            nouns.Add("Shapeshifter");
            nouns.Add("Poolshark");
            nouns.Add("Bookie");
            nouns.Add("Investigator");
            nouns.Add("Youngster");
            nouns.Add("Hipster");
            nouns.Add("Skipper");
            nouns.Add("Coot");
            nouns.Add("Old Coot");
            nouns.Add("Celebrity");
            nouns.Add("Minx");
            nouns.Add("Reservist");
            nouns.Add("Gearhead");
            nouns.Add("Mechanic");
            nouns.Add("Greasemonkey");
            nouns.Add("Knockout");
            nouns.Add("Advisor");
            nouns.Add("Counselor");
            nouns.Add("Chancellor");
            nouns.Add("Commissioner");
            nouns.Add("Chairperson");
            nouns.Add("Boardmember");
            nouns.Add("Hunk");
            nouns.Add("Convict");
            nouns.Add("Rescuer");
            nouns.Add("Stalker");
            nouns.Add("Flasher");
            nouns.Add("Hurricane");
            nouns.Add("Redneck");
            nouns.Add("Athlete");
            nouns.Add("Pincher");
            nouns.Add("Tickler");
            nouns.Add("Potato");
            nouns.Add("Truck");
            nouns.Add("Hunter");
            nouns.Add("Gatherer");
            nouns.Add("Director");
            nouns.Add("Hybrid");
            nouns.Add("Drinker");
            nouns.Add("Informant");
            nouns.Add("Double Agent");
            nouns.Add("Triple Agent");
            nouns.Add("Candyass");
            nouns.Add("Pretty Boy");
            nouns.Add("Chiropractor");
            nouns.Add("Speed Painter");
            nouns.Add("Mage");
            nouns.Add("Mascot");
            nouns.Add("Saint");
            nouns.Add("Patron");
            nouns.Add("Puritan");
            nouns.Add("Maiden");
            nouns.Add("Zoologist");
            nouns.Add("Pony");
            nouns.Add("Paleontologist");
            nouns.Add("Archeologist");
            nouns.Add("Scientologist");
            nouns.Add("Biologist");
            nouns.Add("Meteorologist");
            nouns.Add("Anchorman");
            nouns.Add("Vegan");
            nouns.Add("Nematode");
            nouns.Add("Olympian");
            nouns.Add("Janitor");
            nouns.Add("Suitor");
            nouns.Add("Fanboy");
            nouns.Add("Fangirl");
            nouns.Add("Fanwoman");
            nouns.Add("Anon");
            nouns.Add("Inmate");
            nouns.Add("Prisoner");
            nouns.Add("Meter Maid");
            nouns.Add("Stewardess");
            nouns.Add("Burrito Slinger");
            nouns.Add("Drag Queen");
            nouns.Add("Hillbilly");
            nouns.Add("Fortune Teller");
            nouns.Add("Gypsy");
            nouns.Add("Nomad");
            nouns.Add("Trucker");
            nouns.Add("Druglord");
            nouns.Add("Kingpin");
            nouns.Add("Mob Wife");
            nouns.Add("Spirit Animal");
            nouns.Add("Playwright");
            nouns.Add("Scumbag");
            nouns.Add("Dirtbag");
            nouns.Add("Trash");
            nouns.Add("Litigator");
            nouns.Add("Rabblerouser");
            nouns.Add("Linebacker");
            nouns.Add("Gym Teacher");
            nouns.Add("Brainiac");
            nouns.Add("Tour Guide");
            nouns.Add("Escort");
            nouns.Add("Enchilada");
            nouns.Add("Burrito");
            nouns.Add("Wrestler");
            nouns.Add("Grappler");
            nouns.Add("Queen");
            nouns.Add("Assistant");
            nouns.Add("Aide");
            nouns.Add("Shill");
            nouns.Add("Huckster");
            nouns.Add("Umpire");
            nouns.Add("Mistress");
            nouns.Add("Phallus");
            nouns.Add("Falcon");
            nouns.Add("Marine");
            nouns.Add("Space Marine");
            nouns.Add("Blade");
            nouns.Add("Razor");
            nouns.Add("Viking");
            nouns.Add("Crusader");
            nouns.Add("Adventurer");
            nouns.Add("Conquistador");
            nouns.Add("Explorer");
            nouns.Add("Hiker");
            nouns.Add("Mountaneer");
            nouns.Add("Fruit Fly");
            nouns.Add("House Fly");
            nouns.Add("Spider");
            nouns.Add("Scorpion");
            nouns.Add("Centipede");
            nouns.Add("Millipede");
            nouns.Add("Centaur");
            nouns.Add("Minotaur");
            nouns.Add("Bunny");
            nouns.Add("Bacon");
            nouns.Add("Beef");
            nouns.Add("Insect");
            nouns.Add("Crusher");
            nouns.Add("Wreckage");
            nouns.Add("Meat");
            nouns.Add("Contestant");
            nouns.Add("Participant");
            nouns.Add("Paradox");
            nouns.Add("Oxymoron");
            nouns.Add("Slayer");
            nouns.Add("Proton");
            nouns.Add("Neutron");
            nouns.Add("Electron");
            nouns.Add("Cloud");
            nouns.Add("Automobile");
            nouns.Add("Car");
            nouns.Add("Firetruck");
            nouns.Add("Bronco");
            nouns.Add("Stallion");
            nouns.Add("Horse");
            nouns.Add("Greyhound");
            nouns.Add("Hound");
            nouns.Add("Private Eye");
            nouns.Add("Jarhead");
            nouns.Add("Stuntman");
            nouns.Add("Stunna");
            nouns.Add("Stunter");
            nouns.Add("Stunta");
            nouns.Add("Coon");
            nouns.Add("Destroyer");
            nouns.Add("Jesus");
            nouns.Add("God");
            nouns.Add("Diety");
            nouns.Add("Nemesis");
            nouns.Add("Jackal");
            nouns.Add("Baboon");
            nouns.Add("Hyena");
            nouns.Add("Snake");
            nouns.Add("Serpent");
            nouns.Add("Gramps");
            nouns.Add("Psycho");
            nouns.Add("Grunt");
            nouns.Add("Crow");
            nouns.Add("Gibbon");
            nouns.Add("Marsupial");
            nouns.Add("Yeti");
            nouns.Add("Snowman");
            nouns.Add("Scarecrow");
            nouns.Add("Decoy");
            nouns.Add("Spartan");
            nouns.Add("Mongol");
            nouns.Add("Visigoth");
            nouns.Add("Sniper");
            nouns.Add("Kabob");
            nouns.Add("Victim");
            nouns.Add("Defendant");
            nouns.Add("Plaintiff");
            nouns.Add("Mastiff");
            nouns.Add("Lobster");
            nouns.Add("Crab");
            nouns.Add("Shrimp");
            nouns.Add("Mail Carrier");
            nouns.Add("Mailman");
            nouns.Add("Mailwoman");

            // Five 'Sloth' entries on one line. With two earlier singles, 'Sloth' reaches weight
            // seven. 'Giant Sloth' is a different string and counts separately.
            nouns.Add("Sloth"); nouns.Add("Sloth");  nouns.Add("Sloth"); nouns.Add("Sloth"); nouns.Add("Sloth");
            nouns.Add("Lizard");
            nouns.Add("Hagfish"); nouns.Add("Hagfish"); nouns.Add("Hagfish");
            nouns.Add("Mole");
            nouns.Add("Monkey");
            nouns.Add("Narwhal"); nouns.Add("Narwhal");
            nouns.Add("Whale"); nouns.Add("Whale"); nouns.Add("Whale");
            nouns.Add("Vampire Bat");
            nouns.Add("Bat");
            // Four 'Marmoset' entries on one line. With one earlier single, 'Marmoset' reaches
            // weight five.
            nouns.Add("Marmoset"); nouns.Add("Marmoset"); nouns.Add("Marmoset"); nouns.Add("Marmoset");
            nouns.Add("Marmot");
            nouns.Add("Hedgehog");
            nouns.Add("Hog");
            nouns.Add("Groundhog");
            nouns.Add("Platypus");
            nouns.Add("Cake");
            nouns.Add("Luigi");
            nouns.Add("Scallywag");
            nouns.Add("Boot Wearer");
            nouns.Add("Boozer");
            nouns.Add("Bulldozer");
            nouns.Add("Tank");
            nouns.Add("Dookie");
            nouns.Add("Turd");
            nouns.Add("Lutefisk");
            nouns.Add("Moose");
            nouns.Add("Pooch");
            nouns.Add("Rutabaga");
            nouns.Add("Shih Tzu ");
            nouns.Add("Dessert");
            nouns.Add("Popsicle");
            nouns.Add("Woodchuck");
            nouns.Add("Badass");
            nouns.Add("Baroness");
            nouns.Add("Horror");
            nouns.Add("Pianist");
            nouns.Add("Hostess");
            nouns.Add("Host");
            nouns.Add("Stabber");
            nouns.Add("Kickboxer");
            nouns.Add("Phantom");
            nouns.Add("Dictator");
            nouns.Add("Scoundrel");
            nouns.Add("Hag");
            nouns.Add("Bumpkin");
            nouns.Add("Skater");
            nouns.Add("Surfer");
            nouns.Add("Garbage");
            nouns.Add("Arse");
            nouns.Add("Ass");
            nouns.Add("Bard");
            nouns.Add("Magician");
            nouns.Add("Fencer");
            nouns.Add("Blacksmith");
            nouns.Add("Rook");
            nouns.Add("Crook");
            nouns.Add("Juggler");
            nouns.Add("Babysitter");
            nouns.Add("Billionaire");
            nouns.Add("Millionaire");
            nouns.Add("Trillionaire");
            nouns.Add("Ambassador");
            nouns.Add("Philanthropist");
            nouns.Add("Philanderer");
            nouns.Add("Hippy");
            nouns.Add("Maniac");
            nouns.Add("Lunatic");
            nouns.Add("Nutcase");
            nouns.Add("Screwball");
            nouns.Add("Nut");
            nouns.Add("Raver");
            nouns.Add("Blogger");
            nouns.Add("Gamer");
            nouns.Add("Droid");
            nouns.Add("Bot");
            nouns.Add("Mofo");
            nouns.Add("Foe");
            nouns.Add("Friend");
            nouns.Add("Nuisance");
            nouns.Add("Corgi");
            nouns.Add("Warrior");
            nouns.Add("Guard");
            nouns.Add("Biker");
            nouns.Add("Loner");
            nouns.Add("Goalie");
            nouns.Add("Bellboy");
            nouns.Add("Orderly");
            nouns.Add("Riff Raff");
            nouns.Add("Instigator");
            nouns.Add("Perpetrator");
            nouns.Add("Alien");
            nouns.Add("Slug");
            nouns.Add("Snail");
            nouns.Add("Crab");
            nouns.Add("Hero");
            nouns.Add("Mogul");
            nouns.Add("Strawberry");
            nouns.Add("Pony");
            nouns.Add("Hasselhoff");
            nouns.Add("Stickler");
            nouns.Add("Professional");
            nouns.Add("Blaster");
            nouns.Add("Life Form");
            nouns.Add("Berzerker");
            nouns.Add("Balrog");
            nouns.Add("Lamprey");
            nouns.Add("Leech");
            nouns.Add("Mosquito");
            nouns.Add("Buck");
            nouns.Add("Nerd");
            nouns.Add("Scientist");
            nouns.Add("Researcher");
            nouns.Add("Bimbo");
            nouns.Add("Spectre");
            nouns.Add("Apparition");
            nouns.Add("Phantom");
            nouns.Add("Menace");
            nouns.Add("Spirit");
            nouns.Add("Thunder");
            nouns.Add("Frampton");
            nouns.Add("Wrangler");
            nouns.Add("Ferguson");
            nouns.Add("Gordita");
            nouns.Add("Lincoln");
            nouns.Add("Upcomer");
            nouns.Add("Honcho");
            nouns.Add("Executioner");
            nouns.Add("Enforcer");
            nouns.Add("Bomber");
            nouns.Add("Scout");
            nouns.Add("Deputy");
            nouns.Add("Marshal");
            nouns.Add("Milk Maid");
            nouns.Add("Minstrel");
            nouns.Add("Lemur");
            nouns.Add("Pumpkin");
            nouns.Add("Moth");
            nouns.Add("Butterfly");
            nouns.Add("Buttercup");
            nouns.Add("Derelict");
            nouns.Add("Highschooler");
            nouns.Add("Judge");
            nouns.Add("Juror");
            nouns.Add("Swede");
            nouns.Add("Mole Rat");
            nouns.Add("Gladiator");
            nouns.Add("Munchkin");
            nouns.Add("Sandpiper");
            nouns.Add("Stoat");
            nouns.Add("Ferret");
            nouns.Add("Badger");
            nouns.Add("Snipe");
            nouns.Add("Woodcock");
            nouns.Add("Surfbird");
            nouns.Add("Godwit");
            nouns.Add("Bodybuilder");
            nouns.Add("Archer");
            nouns.Add("Gymnast");
            nouns.Add("Acrobat");
            nouns.Add("Leper");
            nouns.Add("Hater");
            nouns.Add("Weightlifter");
            nouns.Add("Brawler");
            nouns.Add("Bruiser");
            nouns.Add("Brute");
            nouns.Add("Sumo Wrestler");
            nouns.Add("Fisherman");
            nouns.Add("Angler");
            nouns.Add("Cockchafer");
            nouns.Add("Billy Witch");
            nouns.Add("Bully");
            nouns.Add("Bobcat");
            nouns.Add("Novice");
            nouns.Add("McJiggins");
            nouns.Add("Stepwife");
            nouns.Add("Step Uncle");
            nouns.Add("Stephusband");
            nouns.Add("Stepgrandma");
            nouns.Add("Stepgrandpa");
            nouns.Add("Relative");
            nouns.Add("Imam");
            nouns.Add("Mario");
            nouns.Add("Undead");
            nouns.Add("Spirit");
            nouns.Add("Mistake");
            nouns.Add("Problem");
            nouns.Add("Solution");
            nouns.Add("Cobra");
            nouns.Add("Boa");
            nouns.Add("Python");
            nouns.Add("Rattlesnake");
            nouns.Add("Joker");
            nouns.Add("Wine Taster");
            nouns.Add("Taster");
            nouns.Add("Tester");
            nouns.Add("Pothead");
            nouns.Add("Smoker");
            nouns.Add("Pundit");
            nouns.Add("Congressanimal");
            nouns.Add("Fugitive");
            nouns.Add("Convict");
            nouns.Add("Woof");
            nouns.Add("One");
            nouns.Add("Dan");
            nouns.Add("Steve");
            nouns.Add("Mike");
            nouns.Add("Joe");
            nouns.Add("Chuck");
            nouns.Add("Frank");
            nouns.Add("Ron");
            nouns.Add("Bruce");
            nouns.Add("Cheryl");
            nouns.Add("Dingo");
            nouns.Add("Zookeeper");
            nouns.Add("Italian");
            nouns.Add("Spaniard");
            nouns.Add("Baker");
            nouns.Add("Workaholic");
            nouns.Add("Barber");
            nouns.Add("Equine");
            nouns.Add("Sprout");
            nouns.Add("Little Bitch");
            nouns.Add("Burper");
            nouns.Add("Dangus");
            nouns.Add("Dingus");
            // Four more 'Dingus' entries. With the single on the line above, 'Dingus' reaches
            // weight five. 'Dungis' gets weight two from the next line.
            nouns.Add("Dingus"); nouns.Add("Dingus"); nouns.Add("Dingus"); nouns.Add("Dingus");
            nouns.Add("Dungis"); nouns.Add("Dungis");
            nouns.Add("Life Form");
            nouns.Add("Lifeform");
            nouns.Add("Jangus");
            nouns.Add("Jangis");
            nouns.Add("Sucker");
            nouns.Add("Toucher");
            nouns.Add("Touch");
            nouns.Add("Socialite");

            // Nine generated words are appended on every call, each from a separate GetWordoid
            // call, so they usually differ from one another. They are built before the pick, so
            // the work is done even when a fixed entry wins. Each has weight one, so an invented
            // word is returned only when the index lands on one of the last nine slots.
            nouns.Add(GetWordoid());
            nouns.Add(GetWordoid());
            nouns.Add(GetWordoid());
            nouns.Add(GetWordoid());
            nouns.Add(GetWordoid());
            nouns.Add(GetWordoid());
            nouns.Add(GetWordoid());
            nouns.Add(GetWordoid());
            nouns.Add(GetWordoid());

            // Picks the result by index. The bounds passed to Next_i come from nouns.Count, so
            // entries can be added or removed anywhere in the list without changing this line. The
            // same pattern closes every picker in this class.
            return nouns[Utility.Random.Next_i(0, nouns.Count - 1)];
        }

        /// <summary>
        /// Returns one decorated noun phrase chosen from a list of templates. Every template is
        /// fully built before the pick: 24 direct GetNoun calls, four GetOfNoun calls and four
        /// GetAdjective() calls, each of which adds two more GetNoun calls and fourteen
        /// GetAdjective(true) calls. The ' of ' template is added four times, so it carries four
        /// times the weight of any other template.
        /// </summary>
        static string GetFancyNoun()
        {
            List<string> nouns = new List<string>();
            // Noun plus the fixed suffix " with a 'tude". The single quote inside a double-quoted
            // C# string needs no escaping, so the apostrophe reaches the output unchanged.
            nouns.Add(GetNoun() + " with a 'tude");
            nouns.Add(GetNoun() + " of " + GetOfNoun());
            nouns.Add(GetNoun() + " of " + GetOfNoun());
            nouns.Add(GetNoun() + " of " + GetOfNoun());
            nouns.Add(GetNoun() + " of " + GetOfNoun());
            nouns.Add(GetNoun() + " but " + GetNoun());
            // Three independent nouns: one follows the first 'Half ', and the other two follow the
            // second 'Half ' as a pair, for example 'Half Otter Half Pirate King'.
            nouns.Add("Half " + GetNoun() + " Half " +GetNoun() + " "+ GetNoun());
            // The plural is formed only by appending 's' to whatever GetNoun returns. A multi-word
            // noun therefore becomes, for example, 'Master of Space Marines', and an invented word
            // gets the same treatment.
            nouns.Add("Master of " + GetNoun() + "s");
            // The noun is read once into n so that both halves of the next template match, giving
            // for example 'Toad of Toads'. Two separate GetNoun calls would usually give two
            // different words.
            string n = GetNoun();
            nouns.Add(n + " of " + n + "s");
            nouns.Add(GetNoun() + " on the Inside");
            nouns.Add(GetNoun() + " on the Outside");
            nouns.Add(GetNoun() + " at Heart");
            nouns.Add(GetNoun() + " Enthusiast");
            nouns.Add(GetNoun() + " for Hire");
            nouns.Add(GetNoun() + " for Life");
            nouns.Add(GetNoun() + " Whisperer");
            nouns.Add(GetAdjective() + " " + GetNoun() + " Enthusiast");
            nouns.Add(GetAdjective() + " " + GetNoun() + " for Hire");
            nouns.Add(GetAdjective() + " " + GetNoun() + " for Life");
            nouns.Add(GetAdjective() + " " + GetNoun() + " Whisperer");
            // Same append-an-s plural as above, for example 'Patron Saint of Narwhals'. This is
            // the last template, and the list has 22 entries at the pick.
            nouns.Add("Patron Saint of " + GetNoun() + "s");

            // Chooses among the 22 finished strings. All the others were built and are discarded,
            // so the cost of this method does not depend on which template is chosen.
            return nouns[Utility.Random.Next_i(0, nouns.Count - 1)];
        }

        /// <summary>
        /// Returns the place or abstraction that follows ' of ' in GetFancyNoun, for example
        /// 'Pirate of The Sea'. Each entry appears once, so all are equally weighted. It calls no
        /// other picker, so it is the cheapest list in the class.
        /// </summary>
        static string GetOfNoun()
        {
            List<string> nouns = new List<string>();
            nouns.Add("All Time");
            nouns.Add("The World");
            nouns.Add("America");
            nouns.Add("The Jungle");
            nouns.Add("The Arctic");
            nouns.Add("The Tropics");
            nouns.Add("The Orient");
            nouns.Add("The Universe");
            nouns.Add("The Earth");
            nouns.Add("The Underworld");
            nouns.Add("The Heavens");
            nouns.Add("Legend");
            nouns.Add("The Sea");
            nouns.Add("The Lake");
            nouns.Add("The Mountains");
            nouns.Add("Love");
            nouns.Add("Old");
            nouns.Add("The Sky");

            // Same index pick as the other lists. Here the list has eighteen fixed entries, so the
            // bounds passed are 0 and 17.
            return nouns[Utility.Random.Next_i(0, nouns.Count - 1)];
        }

        /// <summary>
        /// Default overload used by GetRandomName and GetFancyNoun. Passing false lets the result
        /// be one of the compound forms built at the end of the list, such as 'Toad Faced' or
        /// 'Sweaty yet Regal'.
        /// </summary>
        static string GetAdjective()
        {
            return GetAdjective(false);
        }

        /// <summary>
        /// Returns one adjective-like word or phrase from a weighted list rebuilt on each call.
        /// Some entries are nouns or prefixes ('Pizza', 'Giga', 'Capt.'), so adjective-noun pairs
        /// can come out as compounds or titles. When noCompoundNouns is false, nine entries that
        /// combine other picks are appended. When it is true only the fixed list is used, and that
        /// is what limits the recursion below to a single level.
        /// </summary>
        static string GetAdjective(bool noCompoundNouns)
        {
            // The list is local to each call, like the noun list, so GetAdjective(true) calls made
            // from inside this method build their own independent lists and do not interfere with
            // the list being filled here.
            List<string> adjectives = new List<string>();
            adjectives.Add("Goofy");
            adjectives.Add("Unusual");
            adjectives.Add("Comical");
            adjectives.Add("Stunning");
            
            adjectives.Add("Heavy");
            adjectives.Add("Rich");
            adjectives.Add("Poor");
            
            // Multi-word entries such as 'Low Cholesterol' are single entries with internal
            // spaces. Callers join results with a single space, so the output keeps those inner
            // spaces as they are written.
            adjectives.Add("Low Cholesterol");
            adjectives.Add("Grass Fed");
            adjectives.Add("Wild Caught");

            adjectives.Add("Final");

            adjectives.Add("Athletic");
            adjectives.Add("Portly");
            adjectives.Add("Pudgey");
            adjectives.Add("Fat");
            adjectives.Add("Skinny");
            adjectives.Add("Slim");

            adjectives.Add("Final");
            adjectives.Add("Fair");
            adjectives.Add("Crude");
            adjectives.Add("Abdominal");
            adjectives.Add("Forgettable");
            adjectives.Add("Really Bad");
            adjectives.Add("Putrid");
            adjectives.Add("Pimped");

            adjectives.Add("Killer");
            adjectives.Add("Reliable");
            adjectives.Add("Monstrous");
            adjectives.Add("Ticklish");

            adjectives.Add("Ordinary");
            adjectives.Add("Scandalous");
            adjectives.Add("Cool");
            adjectives.Add("Presumptuous");
            adjectives.Add("Revolting");

            adjectives.Add("Offensive");
            adjectives.Add("Painful");
            adjectives.Add("Unsuitable");
            adjectives.Add("Worthwhile");
            adjectives.Add("Worthy");
            adjectives.Add("Weird");
            adjectives.Add("Sticky");
            adjectives.Add("Old");
            adjectives.Add("Subterranian");
            adjectives.Add("Mythical");
            adjectives.Add("Supernatural");
            adjectives.Add("Prehistoric");
            adjectives.Add("Powerless");
            adjectives.Add("Powerful");
            adjectives.Add("Soapy");
            adjectives.Add("Real Good");
            adjectives.Add("Good");
            adjectives.Add("Beneficial");
            adjectives.Add("Balsy");
            adjectives.Add("Humongous");
            adjectives.Add("Giant");
            adjectives.Add("Uncommon");
            adjectives.Add("Stinky");
            adjectives.Add("Super Powerful");
            adjectives.Add("Invincible");
            adjectives.Add("Undeafeated");
            adjectives.Add("Undefeatable");
            adjectives.Add("Unmatched");
            adjectives.Add("Unstoppable");
            adjectives.Add("Admirable");
            adjectives.Add("Unnerving");
            adjectives.Add("Slippery");
            adjectives.Add("Incompetent");
            adjectives.Add("Toad Faced");
            adjectives.Add("Insatiable");
            adjectives.Add("Elite");
            adjectives.Add("Power");
            adjectives.Add("Saucy");
            adjectives.Add("Extraterrestrial");
            adjectives.Add("British");
            adjectives.Add("College Educated");
            adjectives.Add("Uncultured");
            adjectives.Add("Trashy");
            adjectives.Add("Shitfaced");
            adjectives.Add("Ripped");
            adjectives.Add("Extra Medium");
            adjectives.Add("Extra Large");
            adjectives.Add("Extra Small");
            adjectives.Add("Extra Old");
            adjectives.Add("Pronounced");
            adjectives.Add("Manly");
            adjectives.Add("Godlike");
            adjectives.Add("Ungodlike");
            adjectives.Add("Smashy");
            adjectives.Add("Nice");
            adjectives.Add("Creamy");
            adjectives.Add("Renowned");
            adjectives.Add("Renowned");
            adjectives.Add("Renowned");
            adjectives.Add("Soccer Ball Kicking");
            adjectives.Add("Footballin");
            adjectives.Add("Slimey");
            adjectives.Add("Portable");
            adjectives.Add("Glum");
            adjectives.Add("Terrific");
            adjectives.Add("Flamboyant");
            adjectives.Add("Extra Special");
            adjectives.Add("Glammed Up");
            adjectives.Add("Crazy");
            adjectives.Add("Incredible");
            adjectives.Add("Special");
            adjectives.Add("Ridiculous");
            adjectives.Add("Phenominal");
            adjectives.Add("Classy");
            adjectives.Add("Inner");
            adjectives.Add("Ungainly");
            adjectives.Add("Horrible");
            adjectives.Add("Amazingly Big");
            adjectives.Add("Big");
            adjectives.Add("Unleashed");
            adjectives.Add("Likeable");
            adjectives.Add("Friendly");
            adjectives.Add("Smarmy");
            adjectives.Add("Dreamy");
            adjectives.Add("Shooty");
            adjectives.Add("Casual");
            adjectives.Add("Strong");
            adjectives.Add("Fair");
            adjectives.Add("Hungry");
            adjectives.Add("Fragrant");
            adjectives.Add("Frowny");
            adjectives.Add("Abdominal");
            adjectives.Add("Beefy");
            adjectives.Add("Russian");
            adjectives.Add("American");
            adjectives.Add("Hottest");
            adjectives.Add("Beautious");
            adjectives.Add("Beautiful");
            adjectives.Add("Spicey");
            adjectives.Add("Spiced");
            adjectives.Add("Ridonkulous");
            adjectives.Add("Smelly");
            adjectives.Add("Explodey");
            adjectives.Add("Fair");
            adjectives.Add("Unknown");
            adjectives.Add("Extra Fleshy");
            adjectives.Add("Larcenous");
            adjectives.Add("Brawny");
            adjectives.Add("Brootal");
            adjectives.Add("Brutal");
            adjectives.Add("Ultra");
            adjectives.Add("Toad Faced");
            adjectives.Add("Power");
            adjectives.Add("Krazy");
            adjectives.Add("Soccer");
            adjectives.Add("Grilled");
            adjectives.Add("Excellent");
            adjectives.Add("Noble");
            adjectives.Add("Amazing");
            adjectives.Add("Pleasant");
            adjectives.Add("Super");
            adjectives.Add("Mega");

            adjectives.Add("Rich");
            adjectives.Add("Good Looking");
            adjectives.Add("Spanish");
            adjectives.Add("Party");
            adjectives.Add("Vigorous");
            adjectives.Add("Alcohol");
            adjectives.Add("Cocaine");
            adjectives.Add("Drug");
            adjectives.Add("Basketballin");
            adjectives.Add("Pure");
            adjectives.Add("Courageous");
            adjectives.Add("Noble");
            adjectives.Add("Funky");
            adjectives.Add("Sonorous");
            adjectives.Add("Boorish");
            adjectives.Add("Brutish");
            adjectives.Add("Bungling");
            adjectives.Add("Caring");
            adjectives.Add("Warm");
            adjectives.Add("Warm Hearted");
            adjectives.Add("Silly");
            adjectives.Add("Wacky");
            adjectives.Add("Malevolent");
            adjectives.Add("Benevolent");
            adjectives.Add("Wise");
            adjectives.Add("Clever");
            adjectives.Add("Frustrated");
            adjectives.Add("Calm");
            adjectives.Add("Mad");
            adjectives.Add("Sad");
            adjectives.Add("Glad");
            adjectives.Add("Gloomy");
            adjectives.Add("Gargantuan");
            adjectives.Add("Unreasonable");
            adjectives.Add("Filthy");
            adjectives.Add("Frantic");
            adjectives.Add("Young");

            adjectives.Add("Old");
            adjectives.Add("Rip Roarin");
            adjectives.Add("Mega");
            adjectives.Add("Supreme");
            adjectives.Add("Subprime");
            adjectives.Add("Juvenile");
            adjectives.Add("Childish");
            adjectives.Add("Sensual");
            adjectives.Add("Kinky");
            adjectives.Add("Hot");
            adjectives.Add("Pretty Ugly");
            adjectives.Add("Pretty");
            adjectives.Add("Unusual");
            adjectives.Add("Pumped Up");
            adjectives.Add("Portable");
            adjectives.Add("Scottish");

            // Eleven 'Wild' entries here, six more in a later block and one single near the end
            // give 'Wild' weight eighteen, the heaviest adjective in the list. 'Wild Caught' and
            // 'Wild Eyed' are separate strings.
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");

            // Seven 'Mild' entries, its only occurrences, so 'Mild' has weight seven.
            adjectives.Add("Mild");
            adjectives.Add("Mild");
            adjectives.Add("Mild");
            adjectives.Add("Mild");
            adjectives.Add("Mild");
            adjectives.Add("Mild");
            adjectives.Add("Mild");

            adjectives.Add("Simple");
            adjectives.Add("Natural");
            adjectives.Add("Natty");
            adjectives.Add("Lively");
            adjectives.Add("Unyielding");
            adjectives.Add("Yielding");
            adjectives.Add("Faux");
            adjectives.Add("Unnerving");
            adjectives.Add("Righteous");
            adjectives.Add("Ultra");
            adjectives.Add("Grandiose");
            adjectives.Add("Grand");
            adjectives.Add("Great");
            adjectives.Add("Gifted");
            adjectives.Add("Gruntled");
            adjectives.Add("Disgruntled");
            adjectives.Add("Dejected");
            adjectives.Add("Lowlife");
            adjectives.Add("Crazy");
            adjectives.Add("Lumbering");
            adjectives.Add("Swanky");
            adjectives.Add("Sharp");
            adjectives.Add("Sassy");
            adjectives.Add("Dejected");
            adjectives.Add("Handsome");
            adjectives.Add("Pretty");
            adjectives.Add("Likeable");
            adjectives.Add("Friendly");
            adjectives.Add("Courteous");
            adjectives.Add("Simple");
            adjectives.Add("Honest");
            adjectives.Add("Trustworthy");
            adjectives.Add("Honorable");
            adjectives.Add("Cute");
            adjectives.Add("Unrivaled");
            adjectives.Add("Slow");
            adjectives.Add("Unconfirmed");
            adjectives.Add("Risky");
            adjectives.Add("Right Wing");
            adjectives.Add("Left Wing");
            // Six 'Unsuitable' entries on one line. With two singles elsewhere, 'Unsuitable'
            // reaches weight eight.
            adjectives.Add("Unsuitable"); adjectives.Add("Unsuitable"); adjectives.Add("Unsuitable"); adjectives.Add("Unsuitable"); adjectives.Add("Unsuitable"); adjectives.Add("Unsuitable");
            adjectives.Add("Rowdy");
            adjectives.Add("Clownly");
            adjectives.Add("Crafty");
            adjectives.Add("Extreme");

            // Four 'Unstoppable' entries on one line. With one earlier single, 'Unstoppable'
            // reaches weight five.
            adjectives.Add("Unstoppable"); adjectives.Add("Unstoppable"); adjectives.Add("Unstoppable"); adjectives.Add("Unstoppable"); 

            adjectives.Add("Invincible");
            adjectives.Add("Invulnerable");
            adjectives.Add("Vulnerable");
            adjectives.Add("Horrible");
            adjectives.Add("Pushy");
            adjectives.Add("Arrogant");
            adjectives.Add("Soggy");
            adjectives.Add("Red");
            adjectives.Add("Orange");
            adjectives.Add("Yellow");
            adjectives.Add("Green");
            adjectives.Add("Blue");
            adjectives.Add("Purple");
            adjectives.Add("Pink");
            adjectives.Add("Prestigious");
            adjectives.Add("Honorable");
            adjectives.Add("Despicable");
            adjectives.Add("Dastardly");
            adjectives.Add("Bungling");
            adjectives.Add("Snide");
            adjectives.Add("Super");
            adjectives.Add("Devious");
            adjectives.Add("Brazen");
            adjectives.Add("Brave");
            adjectives.Add("Calm");
            adjectives.Add("Warm");
            adjectives.Add("Cool");
            adjectives.Add("Hot");
            adjectives.Add("Hip");
            adjectives.Add("Cold");
            adjectives.Add("Raging");
            adjectives.Add("Monstrous");
            adjectives.Add("Extreme");
            adjectives.Add("Lesser");
            adjectives.Add("Greatest");
            adjectives.Add("Unknown");
            adjectives.Add("Bold");
            adjectives.Add("Brave");
            adjectives.Add("Noble");
            adjectives.Add("Orange");
            adjectives.Add("Purple");
            adjectives.Add("Calm");
            adjectives.Add("Angry");
            adjectives.Add("Fiery");
            adjectives.Add("Mad");
            adjectives.Add("Raging");
            adjectives.Add("Berzerk");
            adjectives.Add("Fancy");
            adjectives.Add("Old Fashioned");
            adjectives.Add("Crass");
            adjectives.Add("Mystical");
            adjectives.Add("Magical");
            adjectives.Add("Fantasy");
            adjectives.Add("Space");
            adjectives.Add("Desert");
            adjectives.Add("Jungle");
            adjectives.Add("Prarie");
            adjectives.Add("Savanna");
            adjectives.Add("Arctic");
            adjectives.Add("Polar");
            adjectives.Add("Native");
            adjectives.Add("Established");
            adjectives.Add("Noisy");
            adjectives.Add("Loud");
            adjectives.Add("Quiet");
            adjectives.Add("Reserved");
            adjectives.Add("Shy");
            adjectives.Add("Apathetic");
            adjectives.Add("Charming");
            adjectives.Add("Lovable");
            adjectives.Add("Creative");
            adjectives.Add("Smart");
            adjectives.Add("Funny");
            adjectives.Add("Intelligent");
            adjectives.Add("Dumb");
            adjectives.Add("Crazy");
            adjectives.Add("Philosophical");
            adjectives.Add("First");
            adjectives.Add("Last");
            adjectives.Add("Determined");
            adjectives.Add("Indulgent");
            adjectives.Add("Willy Nilly");
            adjectives.Add("Wholesome");
            adjectives.Add("Strategic");
            adjectives.Add("Tactical");
            adjectives.Add("All-Muscle");
            adjectives.Add("All-Beef");
            adjectives.Add("Goofy");
            adjectives.Add("Testicular");
            adjectives.Add("Rigorous");
            adjectives.Add("Gyrating");
            adjectives.Add("Inspirational");
            adjectives.Add("Curved");
            adjectives.Add("Curvy");

            adjectives.Add("Feral");
            adjectives.Add("Feral");
            adjectives.Add("Feral");
            adjectives.Add("Rabid");
            adjectives.Add("Soft");
            adjectives.Add("Cool");
            adjectives.Add("Classy");
            adjectives.Add("Historical");
            adjectives.Add("Old Timey");
            adjectives.Add("Biological");
            // Five consecutive 'Bio' entries give this prefix weight five. It joins the noun with
            // a space, giving forms like 'Bio Walrus'.
            adjectives.Add("Bio");
            adjectives.Add("Bio");
            adjectives.Add("Bio");
            adjectives.Add("Bio");
            adjectives.Add("Bio");
            adjectives.Add("Supple");
            adjectives.Add("Strong");
            adjectives.Add("Big");
            adjectives.Add("Burly");
            adjectives.Add("Strengthened");
            adjectives.Add("Educational");
            adjectives.Add("Dependable");
            adjectives.Add("Courageous");
            adjectives.Add("Well Established");
            adjectives.Add("Magical");
            adjectives.Add("Confirmed");
            adjectives.Add("Full Grown");
            adjectives.Add("Grown");
            adjectives.Add("Shrunken");
            adjectives.Add("Aerial");
            adjectives.Add("Subterranean");
            adjectives.Add("Marine");
            adjectives.Add("Submarine");
            adjectives.Add("Lovable");
            adjectives.Add("Unlovable");
            adjectives.Add("Kissable");
            adjectives.Add("Cuddly");
            adjectives.Add("Greatest");
            adjectives.Add("Old Style");
            adjectives.Add("Old Fashioned");
            adjectives.Add("Stylish");
            adjectives.Add("Kingly");
            adjectives.Add("Trendy");
            adjectives.Add("Gargantuan");
            adjectives.Add("Exotic");
            adjectives.Add("Jumbo");
            adjectives.Add("Heavenly");
            adjectives.Add("Angelic");
            adjectives.Add("Evil");
            adjectives.Add("Benevolent");
            adjectives.Add("Stumpy");
            adjectives.Add("Raging");
            adjectives.Add("Excited");
            adjectives.Add("Warm");
            adjectives.Add("Gentle");
            adjectives.Add("Unflappable");
            adjectives.Add("Wicked");
            adjectives.Add("Sick");
            adjectives.Add("Killer");
            adjectives.Add("Generous");
            adjectives.Add("Furious");
            adjectives.Add("Comely");
            adjectives.Add("Nice");
            adjectives.Add("Good");
            adjectives.Add("Bad");
            adjectives.Add("Wretched");
            adjectives.Add("Stoic");
            adjectives.Add("Stunning");
            adjectives.Add("Fantastic");
            adjectives.Add("Terrible");
            adjectives.Add("Incompetent");
            adjectives.Add("Competent");
            adjectives.Add("Wonderful");
            adjectives.Add("Bitter");
            adjectives.Add("Rude");
            adjectives.Add("Bold");
            adjectives.Add("Insolent");
            adjectives.Add("Sassy");
            adjectives.Add("Haughty");
            adjectives.Add("Funny Litte");
            adjectives.Add("Funny");
            adjectives.Add("Big Old");
            adjectives.Add("Municipal");
            adjectives.Add("Designated");
            adjectives.Add("Masterful");
            adjectives.Add("Well-Meaning");
            adjectives.Add("Righteous");
            // Noun-like entries weighted as adjectives: 'Player' five times, 'User' twice and
            // 'Customer' once. Combined with the heavy 'Player' weight in GetNoun, this makes
            // 'Player Player' a recurring adjective-noun result.
            adjectives.Add("Player");
            adjectives.Add("Player");
            adjectives.Add("Player");
            adjectives.Add("Player");
            adjectives.Add("Player");
            adjectives.Add("User");
            adjectives.Add("User");
            adjectives.Add("Customer");
            adjectives.Add("Prime");
            adjectives.Add("Mischievous");
            adjectives.Add("Goofy");
            adjectives.Add("Lucky");
            adjectives.Add("Rich");
            adjectives.Add("Loaded");
            adjectives.Add("Fully Loaded");
            adjectives.Add("Full Blown");
            adjectives.Add("Broly");
            adjectives.Add("Ripped");
            adjectives.Add("Psycho");
            adjectives.Add("Psychotic");
            adjectives.Add("Unassuming");
            adjectives.Add("Relentless");
            adjectives.Add("Unrelenting");
            adjectives.Add("Powerful");
            adjectives.Add("Accomplished");
            adjectives.Add("Sabertoothed");
            adjectives.Add("Handsome");
            adjectives.Add("Secret");
            adjectives.Add("Dark");
            
            adjectives.Add("Large");
            adjectives.Add("Lumbering");
            adjectives.Add("Foaming");
            adjectives.Add("Rabid");
            adjectives.Add("Nuclear");
            adjectives.Add("Electric");
            adjectives.Add("Amped Up");
            adjectives.Add("Powered Up");
            adjectives.Add("Nucular");
            adjectives.Add("Nukular");
            adjectives.Add("Rag Tag");
            adjectives.Add("Fully Loaded");
            adjectives.Add("Pro");

            adjectives.Add("Natural Born");
            adjectives.Add("All Natural");
            adjectives.Add("Rambunctious");
            adjectives.Add("Rambunctious");
            adjectives.Add("Rambunctious");
            adjectives.Add("Rambunctious");
            adjectives.Add("Forgotten");
            adjectives.Add("Fabulous");
            adjectives.Add("Brutish");
            adjectives.Add("Aggressive");
            adjectives.Add("Violent");
            adjectives.Add("Tricky");
            adjectives.Add("Vocal");
            adjectives.Add("Sweet");
            adjectives.Add("Sweet");
            // The comma is part of the entry, so 'Sweet, Sweet Toad' is produced exactly as
            // written. No punctuation is cleaned up anywhere before the result is returned.
            adjectives.Add("Sweet, Sweet");
            adjectives.Add("Cheerful");
            adjectives.Add("Two-Timing");
            adjectives.Add("Happy");
            adjectives.Add("Sad");
            adjectives.Add("Contagious");
            adjectives.Add("Wiggley");
            adjectives.Add("Underage");
            adjectives.Add("Legal");
            adjectives.Add("Illegal");
            adjectives.Add("Wise");
            adjectives.Add("Enigmatic");
            adjectives.Add("Mysterious");
            adjectives.Add("Fast");
            adjectives.Add("6 Molar");
            adjectives.Add("4 Molar");
            adjectives.Add("Cryo");
            adjectives.Add("Arctic");
            adjectives.Add("Nano");
            adjectives.Add("Giga"); 
            adjectives.Add("Giga");
            adjectives.Add("Giga");
            adjectives.Add("Micro");
            adjectives.Add("Aqua");
            adjectives.Add("Terra");
            adjectives.Add("Solar");
            adjectives.Add("Lunar");
            adjectives.Add("Carnivorous");
            adjectives.Add("Luminous");
            adjectives.Add("Dark");
            adjectives.Add("Storm");
            adjectives.Add("Final");
            adjectives.Add("Ultimate");
            adjectives.Add("Fair");
            adjectives.Add("Pizza");
            adjectives.Add("Burger");
            adjectives.Add("Burrito");
            adjectives.Add("Urgent");
            adjectives.Add("Impolite");
            adjectives.Add("Unsuitable");
            adjectives.Add("Unsightly");
            adjectives.Add("Ugly");
            adjectives.Add("Rowdy");
            adjectives.Add("Wiggley");
            adjectives.Add("Slimey");
            adjectives.Add("Dirty");
            adjectives.Add("Filthy");
            adjectives.Add("Filthy");
            adjectives.Add("Foul");
            adjectives.Add("Stinky");
            adjectives.Add("Clean");
            adjectives.Add("Clensed");
            adjectives.Add("Reborn");
            adjectives.Add("Awful");
            adjectives.Add("Ripe");
            adjectives.Add("Beastly");
            adjectives.Add("Prestigious");
            adjectives.Add("Valiant");
            adjectives.Add("Noble");
            adjectives.Add("Royal");
            adjectives.Add("Royal");
            adjectives.Add("Royal");
            adjectives.Add("Royal");
            adjectives.Add("Virtual");
            adjectives.Add("Cyber");
            adjectives.Add("Necro");
            adjectives.Add("Potent");
            adjectives.Add("Strapping");
            adjectives.Add("Bulky");
            adjectives.Add("Hulking");
            adjectives.Add("Limp");
            adjectives.Add("Saucy");
            adjectives.Add("Seismic");
            adjectives.Add("Elastic");
            adjectives.Add("Hydro");
            adjectives.Add("Geo");
            adjectives.Add("Travelling");
            adjectives.Add("Philosophic");
            adjectives.Add("Astro");
            adjectives.Add("Rigid");
            adjectives.Add("Techno");
            adjectives.Add("Mecha");
            adjectives.Add("Electro");
            adjectives.Add("Natural");
            adjectives.Add("Quantum");
            adjectives.Add("Quantum");
            adjectives.Add("Calm");
            adjectives.Add("Warm");
            adjectives.Add("Casual");
            adjectives.Add("Atomic");
            adjectives.Add("Nuclear");
            adjectives.Add("Thermo");
            adjectives.Add("Special");
            adjectives.Add("Special");
            adjectives.Add("Massive");
            adjectives.Add("Mini");
            adjectives.Add("Semi");
            adjectives.Add("Cultured");
            adjectives.Add("Educated");
            adjectives.Add("Ancient");
            adjectives.Add("Molecular");
            adjectives.Add("Excited");
            adjectives.Add("Proto");
            adjectives.Add("Bangin");
            adjectives.Add("Cosmic");
            adjectives.Add("Energetic");
            adjectives.Add("Athletic");
            adjectives.Add("Wicked");
            adjectives.Add("Sophisticated");
            adjectives.Add("Tight");
            adjectives.Add("Smooth");
            adjectives.Add("Suave");
            adjectives.Add("Charismatic");
            adjectives.Add("Friendly");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Wild");
            adjectives.Add("Beastly");
            adjectives.Add("Ripped");
            adjectives.Add("Built");
            adjectives.Add("Musclebound");
            adjectives.Add("Contageous");
            adjectives.Add("Healthy");
            adjectives.Add("Nutritious");
            // Five 'Enhanced' entries, followed by three 'Jumbo' entries that, with one earlier
            // single, give 'Jumbo' weight four.
            adjectives.Add("Enhanced");
            adjectives.Add("Enhanced");
            adjectives.Add("Enhanced");
            adjectives.Add("Enhanced");
            adjectives.Add("Enhanced");
            adjectives.Add("Jumbo");
            adjectives.Add("Jumbo");
            adjectives.Add("Jumbo");
            adjectives.Add("Improved");
            adjectives.Add("Upgraded");
            adjectives.Add("Souped Up");
            adjectives.Add("Sick");
            adjectives.Add("Hella");
            adjectives.Add("Jaunty");
            adjectives.Add("Fruity");
            adjectives.Add("Burrowing");
            adjectives.Add("Flying");
            adjectives.Add("Powerful");
            adjectives.Add("Utilitarian");
            adjectives.Add("Industrious");
            adjectives.Add("Naked");
            adjectives.Add("Fierce");
            adjectives.Add("Feisty");
            adjectives.Add("Ferocious");
            adjectives.Add("Feral");
            adjectives.Add("Greater");
            adjectives.Add("Lesser");
            adjectives.Add("Stunt");
            adjectives.Add("Assistant");
            adjectives.Add("Butt");
            adjectives.Add("Down Town");
            adjectives.Add("Trohpy");
            adjectives.Add("Potty");
            adjectives.Add("Stunt");
            adjectives.Add("Toilet");
            adjectives.Add("Rear");
            adjectives.Add("Baller");
            adjectives.Add("Space");
            adjectives.Add("Leanordo");
            adjectives.Add("Top");
            adjectives.Add("Pastry");
            adjectives.Add("Pasta");
            adjectives.Add("Beard");
            adjectives.Add("Bullet");
            adjectives.Add("Spice");
            adjectives.Add("Pizza");
            adjectives.Add("Potato");
            adjectives.Add("Nut");
            adjectives.Add("Dog");
            adjectives.Add("Bird");
            adjectives.Add("Death");
            adjectives.Add("Master");
            adjectives.Add("Speed");
            adjectives.Add("MC");
            adjectives.Add("DJ");
            adjectives.Add("Hamburger");
            adjectives.Add("Abraham");
            adjectives.Add("Football");
            adjectives.Add("Umpire");
            adjectives.Add("Combat");
            adjectives.Add("Unknown");
            adjectives.Add("Aggression");
            // Title-like entries such as 'Capt.', 'MC' and 'DJ' sit in the adjective list, so an
            // adjective-noun body can read as a title and name, for example 'Capt. Otter'.
            adjectives.Add("Capt.");
            adjectives.Add("Cat");
            adjectives.Add("Dream");
            adjectives.Add("Dream");
            adjectives.Add("Fantasy");
            adjectives.Add("Kid");
            adjectives.Add("Math");
            adjectives.Add("Beer");
            adjectives.Add("Swamp");
            adjectives.Add("Bog");
            adjectives.Add("Milk");
            adjectives.Add("Internet");
            adjectives.Add("Weekend");
            adjectives.Add("College");
            adjectives.Add("Military");
            adjectives.Add("Pro");
            adjectives.Add("Foolin'");
            adjectives.Add("Crafty");
            adjectives.Add("Smart");
            adjectives.Add("Unreasonable");
            adjectives.Add("Orthodox");
            adjectives.Add("Alcoholic");
            adjectives.Add("Decoy");
            adjectives.Add("True");
            adjectives.Add("Stoic");
            adjectives.Add("Crazed");
            adjectives.Add("Brainy");
            adjectives.Add("Indiscriminate");
            adjectives.Add("Godly");
            adjectives.Add("Powerful");
            adjectives.Add("Dunkable");
            adjectives.Add("Huggable");
            adjectives.Add("Clean");
            adjectives.Add("Edible");
            adjectives.Add("Clumsy");
            adjectives.Add("Sharp");
            adjectives.Add("Huggable");
            adjectives.Add("Resourceful");
            adjectives.Add("Holy");
            adjectives.Add("Bohemian");
            adjectives.Add("Scary");
            adjectives.Add("Frightful");
            adjectives.Add("Stunning");
            adjectives.Add("Intense");
            adjectives.Add("Ruinous");
            adjectives.Add("Destructive");
            // Six 'Hungry' entries in a row. With one earlier single, 'Hungry' reaches weight
            // seven.
            adjectives.Add("Hungry");
            adjectives.Add("Hungry");
            adjectives.Add("Hungry");
            adjectives.Add("Hungry");
            adjectives.Add("Hungry");
            adjectives.Add("Hungry");
            adjectives.Add("Noxious");
            adjectives.Add("Hurtful");
            adjectives.Add("Deadly");
            adjectives.Add("Crippled");
            adjectives.Add("Injurious");
            adjectives.Add("Suicidal");
            adjectives.Add("Sinister");
            adjectives.Add("Messy");
            adjectives.Add("Wonderful");
            adjectives.Add("Joyful");
            adjectives.Add("Gleeful");
            adjectives.Add("Venemous");
            adjectives.Add("Spitting");
            adjectives.Add("Winged");
            adjectives.Add("Three-Legged");
            adjectives.Add("One-Legged");
            adjectives.Add("Lesser");
            adjectives.Add("Frothy");
            adjectives.Add("Drunk");
            adjectives.Add("Wasted");
            adjectives.Add("Tipsy");
            adjectives.Add("Shitfaced");
            adjectives.Add("Homely");
            adjectives.Add("Ugly");
            adjectives.Add("Fair");
            adjectives.Add("Jaunty");
            adjectives.Add("Fluffy");
            adjectives.Add("Infected");
            adjectives.Add("Contagious");
            adjectives.Add("Infectious");
            adjectives.Add("Heroic");
            adjectives.Add("Hardy");
            adjectives.Add("Rugged");
            adjectives.Add("Golden");
            adjectives.Add("Gilded");
            adjectives.Add("Glittering");
            adjectives.Add("Luminous");
            adjectives.Add("Translucent");
            adjectives.Add("Shimmering");
            adjectives.Add("Soft");
            // Five consecutive 'Radioactive' entries, its only occurrences, so it has weight five.
            adjectives.Add("Radioactive");
            adjectives.Add("Radioactive");
            adjectives.Add("Radioactive");
            adjectives.Add("Radioactive");
            adjectives.Add("Radioactive");
            adjectives.Add("Gregarious");
            adjectives.Add("Limitless");
            adjectives.Add("Sultry");
            adjectives.Add("Full Grown");
            adjectives.Add("Full Blown");
            adjectives.Add("Colonial");
            adjectives.Add("Worst");
            adjectives.Add("Shifty");
            adjectives.Add("Glowing");
            adjectives.Add("Abominable");
            adjectives.Add("Unnerving");
            adjectives.Add("Surprise");
            adjectives.Add("Redundant");
            adjectives.Add("Unexpected");
            adjectives.Add("Canadian");
            adjectives.Add("Contaminated");
            adjectives.Add("Full Size");
            adjectives.Add("Dangerous");
            adjectives.Add("King Size");
            adjectives.Add("Hazardous");
            adjectives.Add("Poop");
            adjectives.Add("Poisonous");
            adjectives.Add("Able Bodied");
            adjectives.Add("Allied");
            adjectives.Add("Bald");
            adjectives.Add("Interesting");
            adjectives.Add("Glorious");
            adjectives.Add("Blessed");
            adjectives.Add("Canine");
            adjectives.Add("Feline");
            adjectives.Add("Rude");
            adjectives.Add("Bodily");
            adjectives.Add("Outstanding");
            adjectives.Add("Bawdy");
            adjectives.Add("Boss");
            adjectives.Add("Paranormal");
            adjectives.Add("Ghostly");
            adjectives.Add("Supernatural");
            adjectives.Add("Ethereal");
            adjectives.Add("Immortal");
            adjectives.Add("Extraordinary");
            adjectives.Add("Ordinary");
            adjectives.Add("Plain");
            adjectives.Add("Plain Old");
            adjectives.Add("Vanilla");
            adjectives.Add("White Bread");
            adjectives.Add("Aftermarket");
            adjectives.Add("Conjoined");
            adjectives.Add("Healthy");
            adjectives.Add("Healthful");
            adjectives.Add("Big League");
            adjectives.Add("Small Time");
            adjectives.Add("Microscopic");
            adjectives.Add("Maximized");
            adjectives.Add("Boisterous");
            adjectives.Add("Rapid");
            adjectives.Add("Tan");
            adjectives.Add("Pale");
            adjectives.Add("Blonde");
            adjectives.Add("Brunette");
            adjectives.Add("Rainbow");
            adjectives.Add("Tall");
            adjectives.Add("Short");
            adjectives.Add("Thrifty");
            adjectives.Add("Cheap");
            adjectives.Add("Generous");
            adjectives.Add("Double");
            adjectives.Add("Triple");
            adjectives.Add("Quadruple");
            adjectives.Add("Satanic");
            adjectives.Add("Prime");
            adjectives.Add("Primal");
            adjectives.Add("Feathered");
            adjectives.Add("Candied");
            adjectives.Add("Sunburned");
            adjectives.Add("Rabid");
            adjectives.Add("Basketballin'");
            adjectives.Add("Baseballin'");
            adjectives.Add("Ballin'");
            adjectives.Add("Trim");
            adjectives.Add("Psychotic");
            adjectives.Add("Experienced");
            adjectives.Add("Seasoned");
            adjectives.Add("Yippy");
            adjectives.Add("Loud");
            adjectives.Add("Green");
            adjectives.Add("Disinterested");
            adjectives.Add("Eco");
            adjectives.Add("Electric");
            adjectives.Add("Dumpy");
            adjectives.Add("Delightful");
            adjectives.Add("Delectable");
            adjectives.Add("Scarce");
            adjectives.Add("Damned");
            adjectives.Add("Dumb");
            adjectives.Add("Downtrodden");
            adjectives.Add("Harmonious");
            adjectives.Add("Musical");
            adjectives.Add("Festive");
            adjectives.Add("Fanciful");
            adjectives.Add("Fresh");
            adjectives.Add("Geriatric");
            adjectives.Add("Burried");
            adjectives.Add("Sheltered");
            adjectives.Add("Hidden");
            adjectives.Add("Balanced");
            adjectives.Add("Articulate");
            adjectives.Add("Charismatic");
            adjectives.Add("Gifted");
            adjectives.Add("Advanced");
            adjectives.Add("Underwater");
            adjectives.Add("Undersea");
            adjectives.Add("Dirty");
            adjectives.Add("Clensed");
            adjectives.Add("Refurbished");
            adjectives.Add("Mechanical");
            adjectives.Add("Talkative");
            adjectives.Add("Foul Mouthed");
            adjectives.Add("Curvy");
            adjectives.Add("Jumpy");
            adjectives.Add("Natural");
            adjectives.Add("Cursed");
            adjectives.Add("Unauthorized");
            adjectives.Add("Authentic");
            adjectives.Add("Unruly");
            adjectives.Add("Bloodthirsty");
            adjectives.Add("Brash");
            adjectives.Add("Californian");
            adjectives.Add("Shipwrecked");
            adjectives.Add("Musclebound");
            adjectives.Add("Dear");
            adjectives.Add("Queer");
            adjectives.Add("Judgemental");
            adjectives.Add("Nonjudgemental");
            adjectives.Add("Open Minded");
            adjectives.Add("Austere");
            adjectives.Add("Strict");
            adjectives.Add("Aging");
            adjectives.Add("Raging");
            adjectives.Add("Furious");
            adjectives.Add("Ravenous");
            adjectives.Add("Hairy");
            adjectives.Add("Fluffy");
            adjectives.Add("Bristly");
            adjectives.Add("Stiff");
            adjectives.Add("Dreary");
            adjectives.Add("Dopey");
            adjectives.Add("Dubious");
            adjectives.Add("Punk");
            adjectives.Add("Gruntled");
            adjectives.Add("Disgruntled");
            adjectives.Add("Filthy");
            adjectives.Add("Rainbow");
            adjectives.Add("Pretentious");
            adjectives.Add("Baller");
            adjectives.Add("Bionic");
            adjectives.Add("Nauseous");
            adjectives.Add("Ill");
            adjectives.Add("Sick");
            adjectives.Add("Expressionist");
            adjectives.Add("Emo");
            adjectives.Add("Practicing");
            adjectives.Add("Gregarious");
            adjectives.Add("Militant");
            adjectives.Add("Dandy");
            adjectives.Add("Metro");
            adjectives.Add("Clandestine");
            adjectives.Add("Thinking");
            adjectives.Add("Thinking Man's");
            adjectives.Add("Manipulative");
            adjectives.Add("Submissive");
            adjectives.Add("Dominant");
            adjectives.Add("Renegade");
            adjectives.Add("Sentient");
            adjectives.Add("Grand");
            adjectives.Add("Matronly");
            adjectives.Add("Pronounced");
            adjectives.Add("Prickly");
            adjectives.Add("Pointy");
            adjectives.Add("Yiffy");
            adjectives.Add("Furry");
            adjectives.Add("Solitary");
            adjectives.Add("Sedentary");
            adjectives.Add("Selective");
            adjectives.Add("Sumptuous");
            adjectives.Add("Splendid");
            adjectives.Add("Bubonic");
            adjectives.Add("Putrid");
            adjectives.Add("Playful");
            adjectives.Add("Pissed Off");
            adjectives.Add("Picturesque");
            adjectives.Add("Ornery");
            adjectives.Add("Stubborn");
            adjectives.Add("Grumpy");
            adjectives.Add("Grouchy");
            adjectives.Add("Dorky");
            adjectives.Add("Determined");
            adjectives.Add("Demanding");
            adjectives.Add("Ditsy");
            adjectives.Add("Dual");
            adjectives.Add("Mean");
            adjectives.Add("Girlish");
            adjectives.Add("Manly");
            adjectives.Add("Masculine");
            adjectives.Add("Feminine");
            adjectives.Add("Androgenous");
            adjectives.Add("Trained");
            adjectives.Add("Preliminary");
            adjectives.Add("Foreign");
            adjectives.Add("Elite");
            adjectives.Add("Backwards");
            adjectives.Add("Inverted");
            adjectives.Add("Regal");
            adjectives.Add("Nordic");
            adjectives.Add("Frigid");
            adjectives.Add("Icey");
            adjectives.Add("European");
            adjectives.Add("Asian");
            adjectives.Add("African");
            adjectives.Add("Australian");
            adjectives.Add("Successful");
            adjectives.Add("Faithful");
            adjectives.Add("Ill Fated");
            adjectives.Add("Wrinkled");
            adjectives.Add("Fuckin'");
            adjectives.Add("Oiled Up");
            adjectives.Add("Dingy");
            adjectives.Add("Arctic");
            adjectives.Add("Twilight");
            adjectives.Add("Dark");
            adjectives.Add("Fearless");
            adjectives.Add("Fearsome");
            adjectives.Add("Country");
            adjectives.Add("Hateful");
            adjectives.Add("Annoying");
            adjectives.Add("Collected");
            adjectives.Add("Biblical");
            adjectives.Add("Fleshy");
            adjectives.Add("Evil");
            adjectives.Add("Good");
            adjectives.Add("Creepy");
            adjectives.Add("Unsettling");

            // Six 'Staunch' entries on one line, its only occurrences, so it has weight six.
            adjectives.Add("Staunch"); adjectives.Add("Staunch"); adjectives.Add("Staunch"); adjectives.Add("Staunch"); adjectives.Add("Staunch"); adjectives.Add("Staunch");

            adjectives.Add("Raunchy");
            adjectives.Add("Ripped");
            adjectives.Add("Bombastic");
            adjectives.Add("Bulbous");
            adjectives.Add("Overgrown");
            adjectives.Add("Ladylike");
            adjectives.Add("Boyish");
            adjectives.Add("Realistic");
            adjectives.Add("Sweaty");
            adjectives.Add("Killer");
            adjectives.Add("Honest");
            adjectives.Add("Incredible");
            adjectives.Add("Tasty");
            adjectives.Add("Fun");
            adjectives.Add("Enjoyable");
            adjectives.Add("Sweet");
            adjectives.Add("Bitter");
            adjectives.Add("Average");
            adjectives.Add("Aspirational");
            adjectives.Add("Simple");
            adjectives.Add("Inspirational");
            adjectives.Add("Simplistic");
            adjectives.Add("Galactic");
            adjectives.Add("Cosmic");
            adjectives.Add("Four-Eyed");
            adjectives.Add("Insured");
            adjectives.Add("Tribal");
            adjectives.Add("Twin");
            adjectives.Add("Flambouyant");
            adjectives.Add("Nasal");
            adjectives.Add("Natural Born");
            adjectives.Add("Detached");
            adjectives.Add("Absentminded");
            adjectives.Add("Loopy");
            adjectives.Add("Temporary");
            adjectives.Add("Transient");
            adjectives.Add("Freak");
            adjectives.Add("Rowdy");
            adjectives.Add("Freaky");
            adjectives.Add("Stern");
            adjectives.Add("Premium");
            adjectives.Add("Rigorous");
            adjectives.Add("Quantum");
            adjectives.Add("Robust");
            adjectives.Add("Degenerate");
            adjectives.Add("Seismic");
            adjectives.Add("Nautical");
            adjectives.Add("Butt");
            adjectives.Add("Badass");
            adjectives.Add("Ruinous");
            adjectives.Add("Slouchy");
            adjectives.Add("Showbiz");
            adjectives.Add("Broadway");
            adjectives.Add("Lifelong");
            adjectives.Add("Precious");
            adjectives.Add("Saucy");
            adjectives.Add("Romantic");
            adjectives.Add("Deep Fried");
            adjectives.Add("French Fried");
            adjectives.Add("Substantial");
            adjectives.Add("Nasty");
            adjectives.Add("Dream");
            adjectives.Add("Garish");
            adjectives.Add("Provocative");
            adjectives.Add("Evocative");
            adjectives.Add("Verified");
            adjectives.Add("Certified");
            adjectives.Add("Licensed");
            adjectives.Add("Formal");
            adjectives.Add("Terrible");
            adjectives.Add("Dressy");
            adjectives.Add("Poo");
            adjectives.Add("Lucky");
            adjectives.Add("Unlucky");
            adjectives.Add("Two-Faced");
            adjectives.Add("Two-Timing");
            adjectives.Add("Two-Timin'");
            adjectives.Add("Mountinous");
            adjectives.Add("Considerate");
            adjectives.Add("Caring");
            adjectives.Add("Unusual");
            adjectives.Add("Superb");
            adjectives.Add("Celebrity");
            adjectives.Add("Meaty");
            adjectives.Add("Mixed Up");
            adjectives.Add("Marvelous");
            adjectives.Add("Alternative");
            adjectives.Add("Amish");
            adjectives.Add("Speckled");
            adjectives.Add("Lengthened");
            adjectives.Add("Shortened");
            adjectives.Add("Elongated");
            adjectives.Add("Heightened");
            adjectives.Add("Modified");
            adjectives.Add("Hormonal");
            adjectives.Add("Embiggened");
            adjectives.Add("Pubescent");
            adjectives.Add("Teenage");
            adjectives.Add("Smiling");
            adjectives.Add("Wide-Eyed");
            adjectives.Add("Sunkissed");
            adjectives.Add("Talkative");
            adjectives.Add("Talky");
            adjectives.Add("Time Tested");
            adjectives.Add("Established");
            adjectives.Add("Battle Tested");
            adjectives.Add("Local");
            adjectives.Add("Knockout");
            adjectives.Add("National");
            adjectives.Add("Hunky");
            adjectives.Add("Part-Time");
            adjectives.Add("Convicted");
            adjectives.Add("Rescue");
            adjectives.Add("Safety");
            adjectives.Add("Airborne");
            adjectives.Add("Airborn");
            adjectives.Add("Flashy");
            adjectives.Add("Supersonic");
            adjectives.Add("Redneck");
            adjectives.Add("Hypersonic");
            adjectives.Add("Singed");
            adjectives.Add("Burnt");
            adjectives.Add("Luxury");
            adjectives.Add("World Class");
            adjectives.Add("Perfect");
            adjectives.Add("Perfected");
            adjectives.Add("Pre-Treated");
            adjectives.Add("Trendy");
            adjectives.Add("Unique");
            adjectives.Add("Handcrafted");
            adjectives.Add("Bespoke");
            adjectives.Add("Spendy");
            adjectives.Add("Listless");
            adjectives.Add("Sporty");
            adjectives.Add("Athletic");
            adjectives.Add("Three Legged");
            adjectives.Add("Four Legged");
            adjectives.Add("Four Eyed");
            adjectives.Add("Three Eyed");
            adjectives.Add("Functional");
            adjectives.Add("Nonfunctional");
            adjectives.Add("Disfunctional");
            adjectives.Add("Incompetent");
            adjectives.Add("Competent");
            adjectives.Add("Fully Loaded");
            adjectives.Add("Full Featured");
            adjectives.Add("Pancake Loving");
            adjectives.Add("Common Law");
            adjectives.Add("Leaky");
            adjectives.Add("Long Lasting");
            adjectives.Add("Chubby");
            adjectives.Add("Baked");
            adjectives.Add("Decommissioned");
            adjectives.Add("Deactivated");
            adjectives.Add("Soft");
            adjectives.Add("Sensual");
            adjectives.Add("Lawful");
            adjectives.Add("Straight Laced");
            adjectives.Add("Straightedge");
            adjectives.Add("Damn");
            adjectives.Add("Tipsy");
            adjectives.Add("Inquisitive");
            adjectives.Add("Hefty");
            adjectives.Add("Heavenly");
            adjectives.Add("Half");
            adjectives.Add("Substantial");
            adjectives.Add("Pan-Asian");
            adjectives.Add("Irridescent");
            adjectives.Add("Hybrid");
            adjectives.Add("Complex");
            adjectives.Add("Sophisticated");
            adjectives.Add("Village");
            adjectives.Add("Double");
            adjectives.Add("Candyass");
            adjectives.Add("Rip Roarin'");
            adjectives.Add("Doomed");
            adjectives.Add("Crispy");
            adjectives.Add("Crunchy");
            adjectives.Add("Fanged");
            adjectives.Add("Dedicated");
            adjectives.Add("Hot Headed");
            adjectives.Add("Hot");
            adjectives.Add("Thermonuclear");
            adjectives.Add("Guilty");
            adjectives.Add("Innocent");
            adjectives.Add("Hydroponic");
            adjectives.Add("Polynomial");
            adjectives.Add("Invisible");
            adjectives.Add("Double Dipped");
            adjectives.Add("Impervious");
            adjectives.Add("Dyslexic");
            adjectives.Add("Ambidextrous");
            adjectives.Add("Narcoleptic");
            adjectives.Add("Saintly");
            adjectives.Add("Drunk");
            adjectives.Add("Inebriated");
            adjectives.Add("Prurient");
            adjectives.Add("Puritan");
            adjectives.Add("Pumped Up");
            adjectives.Add("Wild Eyed");
            adjectives.Add("Thick Skinned");
            adjectives.Add("Perspiring");
            adjectives.Add("Antiperspirant");
            adjectives.Add("Hillbilly");
            adjectives.Add("Gratuitous");
            adjectives.Add("Unpredictable");
            adjectives.Add("Trashy");
            adjectives.Add("Litigious");
            adjectives.Add("Defensive");
            adjectives.Add("Offensive");
            adjectives.Add("Spiritual");
            adjectives.Add("Differently Abled");
            adjectives.Add("Intensive");
            adjectives.Add("Big Booty");
            adjectives.Add("Repurposed");
            adjectives.Add("Compromised");
            adjectives.Add("Unconstitutional");
            adjectives.Add("Aspiring");
            adjectives.Add("Inspirational");
            adjectives.Add("Inspiring");
            adjectives.Add("Nimble");
            adjectives.Add("Agile");
            adjectives.Add("Shorn");
            adjectives.Add("Reborn");
            adjectives.Add("Born Again");
            adjectives.Add("Resurrected");
            adjectives.Add("Bootylicious");
            adjectives.Add("Dusty");
            adjectives.Add("Afluent");
            adjectives.Add("Toothless");
            adjectives.Add("Brainy");
            adjectives.Add("Reconstituted");
            // Six consecutive 'Untamed' entries, its only occurrences, so it has weight six.
            adjectives.Add("Untamed");
            adjectives.Add("Untamed");
            adjectives.Add("Untamed");
            adjectives.Add("Untamed");
            adjectives.Add("Untamed");
            adjectives.Add("Untamed");
            adjectives.Add("Slow Churned");
            adjectives.Add("Intimate");
            adjectives.Add("Disrobed");
            adjectives.Add("Nude");
            adjectives.Add("Celestial");
            adjectives.Add("Couture");
            adjectives.Add("Amicable");
            adjectives.Add("Flippant");
            adjectives.Add("Twitterpated");
            adjectives.Add("Undercover");
            adjectives.Add("Fashionable");
            adjectives.Add("Aromatic");
            adjectives.Add("Acidic");
            adjectives.Add("Basic");
            adjectives.Add("Acrobatic");
            adjectives.Add("Necro");
            adjectives.Add("Standard");
            adjectives.Add("Negative");
            adjectives.Add("Positive");
            adjectives.Add("Fickle");
            adjectives.Add("Ineffective");
            adjectives.Add("Spongey");
            adjectives.Add("Spooky");
            // Six 'True' entries here and one earlier single give 'True' weight seven. 'Tru' on
            // the following line is a different string with weight one.
            adjectives.Add("True");
            adjectives.Add("True");
            adjectives.Add("True");
            adjectives.Add("True");
            adjectives.Add("True");
            adjectives.Add("True");
            adjectives.Add("Tru");
            adjectives.Add("Awesome");
            adjectives.Add("Awesome");
            adjectives.Add("Awesome");
            adjectives.Add("Porky");
            adjectives.Add("Cheese");
            adjectives.Add("Four Cheese");
            adjectives.Add("Aero");
            adjectives.Add("Quad");
            adjectives.Add("Serial");
            adjectives.Add("Cereal");
            adjectives.Add("Impulsive");
            adjectives.Add("Mentally Ill");
            adjectives.Add("Viral");
            adjectives.Add("Bacterial");
            adjectives.Add("Lord");
            adjectives.Add("Smug");
            adjectives.Add("Scuba");
            adjectives.Add("Paradoxical");
            adjectives.Add("Rad");
            adjectives.Add("Rad");
            adjectives.Add("Radical");
            adjectives.Add("Radical");
            adjectives.Add("Radical");
            adjectives.Add("Radical");
            adjectives.Add("Skilled");
            adjectives.Add("Adept");
            adjectives.Add("Sonic");
            adjectives.Add("Frosty");
            adjectives.Add("Frosted");
            adjectives.Add("Touchable");
            adjectives.Add("Wild");
            adjectives.Add("Neonatal");
            // Four 'Fantasy' entries. With two earlier singles, 'Fantasy' reaches weight six.
            adjectives.Add("Fantasy");
            adjectives.Add("Fantasy");
            adjectives.Add("Fantasy");
            adjectives.Add("Fantasy");
            adjectives.Add("Best");
            adjectives.Add("Worst");
            adjectives.Add("Tired Old");
            adjectives.Add("Tired");
            adjectives.Add("Worn Out");
            adjectives.Add("Obsolete");
            adjectives.Add("New");
            adjectives.Add("Modern");
            adjectives.Add("Thunder");
            adjectives.Add("Sky");
            adjectives.Add("High-End");
            adjectives.Add("Low-End");
            adjectives.Add("High Power");
            adjectives.Add("Absorbent");
            adjectives.Add("Decoy");
            adjectives.Add("Attractive");
            adjectives.Add("Appealing");
            adjectives.Add("Funky");
            adjectives.Add("Funky Fresh");
            adjectives.Add("Olde");
            adjectives.Add("Swedish");
            adjectives.Add("Belgian");
            adjectives.Add("French");
            adjectives.Add("Vertical");
            adjectives.Add("Horizontal");
            adjectives.Add("Abusive");
            adjectives.Add("Controlling");
            adjectives.Add("Honky-Tonk");
            adjectives.Add("Outrageous");
            adjectives.Add("Pooprageous");
            adjectives.Add("Bewildered");
            adjectives.Add("Gloved");
            adjectives.Add("Droopy");
            adjectives.Add("Steadfast");
            adjectives.Add("Loopy");
            adjectives.Add("Tangy");
            adjectives.Add("Zesty");
            adjectives.Add("Apocalyptic");
            adjectives.Add("Pint-Sized");
            adjectives.Add("Gnarly");
            adjectives.Add("High Dollar");
            adjectives.Add("Elegant");
            adjectives.Add("Heart Touching");
            adjectives.Add("Rock Solid");
            adjectives.Add("Corporate");
            adjectives.Add("Digital");
            adjectives.Add("Phantom");
            adjectives.Add("Deceitful");
            adjectives.Add("Merciful");
            adjectives.Add("Pompous");
            adjectives.Add("Toasted");
            adjectives.Add("Blazed");
            // Five 'Unsavory' entries on one line, its only occurrences, so it has weight five.
            adjectives.Add("Unsavory"); adjectives.Add("Unsavory"); adjectives.Add("Unsavory"); adjectives.Add("Unsavory"); adjectives.Add("Unsavory"); 
            adjectives.Add("Dreadful");
            adjectives.Add("Abnormal");
            adjectives.Add("Normal");
            adjectives.Add("Peculiar");
            adjectives.Add("Furtive");
            adjectives.Add("Stealth");
            adjectives.Add("Treacherous");
            adjectives.Add("Fraudulent");
            adjectives.Add("Insidious");
            adjectives.Add("Scrupulous");
            adjectives.Add("Virtuous");
            adjectives.Add("Devout");
            adjectives.Add("Pious");
            adjectives.Add("Saintly");
            adjectives.Add("Righteous");
            adjectives.Add("Important"); 
            adjectives.Add("Important");
            adjectives.Add("Important");
            adjectives.Add("Really Important");
            adjectives.Add("Swamp");
            adjectives.Add("Unhandleable");
            adjectives.Add("Nasty Old");
            adjectives.Add("Grounded");
            adjectives.Add("Pissed Off");
            adjectives.Add("Sinful");
            adjectives.Add("Memorable");
            adjectives.Add("Dead");
            adjectives.Add("Lost");
            adjectives.Add("Magic");
            adjectives.Add("Slovenly");
            adjectives.Add("Literate");
            adjectives.Add("Illiterate");
            adjectives.Add("Matronly");
            adjectives.Add("Shiny");
            adjectives.Add("Glistening");
            adjectives.Add("Sparkly");
            adjectives.Add("Sparkling");
            adjectives.Add("Turbo");
            adjectives.Add("Nitro");
            adjectives.Add("Jungle");
            adjectives.Add("Hand-Picked");
            adjectives.Add("Amusing");
            adjectives.Add("Sportive");
            adjectives.Add("Hilarious");
            adjectives.Add("Gelastic");
            adjectives.Add("Laughable");
            adjectives.Add("Jocular");
            adjectives.Add("Tragic");
            adjectives.Add("Unfortunate");
            adjectives.Add("Fortunate");
            adjectives.Add("Jacked");
            adjectives.Add("Muscley");
            adjectives.Add("Muscled");
            adjectives.Add("Musical");
            adjectives.Add("Hardened");
            adjectives.Add("Headstrong");
            adjectives.Add("Rugged");
            adjectives.Add("Firm");
            adjectives.Add("Mighty");
            adjectives.Add("Stout");
            adjectives.Add("Tenacious");
            adjectives.Add("Persuasive");
            adjectives.Add("Formidable");
            adjectives.Add("Irritating");
            adjectives.Add("Iritable");
            adjectives.Add("Proud");
            adjectives.Add("Gorgeous");
            adjectives.Add("Dignified");
            adjectives.Add("Illustrious");
            adjectives.Add("Splendid");
            adjectives.Add("Imposing");
            adjectives.Add("Superior");
            adjectives.Add("Egotistical");
            adjectives.Add("Deranged");
            adjectives.Add("Demented");
            adjectives.Add("Criminal");
            adjectives.Add("Insane");
            adjectives.Add("Irrational");
            adjectives.Add("Rational");
            adjectives.Add("Balanced");
            adjectives.Add("Bizzare");
            adjectives.Add("Paranoid");
            adjectives.Add("Unhinged");
            adjectives.Add("Nutty");
            adjectives.Add("Frenetic");
            adjectives.Add("Impressive");
            adjectives.Add("Sturdy");
            adjectives.Add("Vigorous");
            adjectives.Add("Gifted");
            adjectives.Add("Adroit");
            adjectives.Add("Artful");
            adjectives.Add("Brilliant");
            adjectives.Add("Savvy");
            adjectives.Add("Lusty");
            adjectives.Add("Little");
            adjectives.Add("Lil'");
            adjectives.Add("Ragtag");
            adjectives.Add("Sneaky");
            adjectives.Add("Abdominal");
            adjectives.Add("Shapely");
            adjectives.Add("Curvy");
            adjectives.Add("Alien");
            adjectives.Add("Salacious");
            adjectives.Add("Ebola");
            adjectives.Add("Amorous");
            adjectives.Add("Murdered Out");
            adjectives.Add("Lively");
            adjectives.Add("Practical");
            adjectives.Add("Frugal");
            adjectives.Add("Weird");
            
            adjectives.Add("Bionic");
            adjectives.Add("Menacing");
            adjectives.Add("Spiritual");
            adjectives.Add("Thunderous");
            adjectives.Add("Turdly");
            adjectives.Add("Groovy");
            adjectives.Add("Neon");
            adjectives.Add("Ionic");
            adjectives.Add("Mummified");
            adjectives.Add("Zombified");
            adjectives.Add("Run-of-the-mill");
            adjectives.Add("Fledgling");
            adjectives.Add("Vibrant");
            adjectives.Add("Horticultural");
            adjectives.Add("Wimpy");
            adjectives.Add("Juicy");
            adjectives.Add("Literal");
            adjectives.Add("Juiced");
            adjectives.Add("Doubledecker");
            adjectives.Add("Double-Dipped");
            adjectives.Add("Butcher");
            adjectives.Add("Gunman");
            adjectives.Add("Rifleman");
            adjectives.Add("Hitman");
            adjectives.Add("Hitwoman");
            adjectives.Add("Cutthroat");
            adjectives.Add("Suicide");
            adjectives.Add("Loving");
            adjectives.Add("Sexy");
            adjectives.Add("Sexual");
            adjectives.Add("Sexual");
            adjectives.Add("Sexual");
            adjectives.Add("Porny");
            adjectives.Add("Eternal");
            adjectives.Add("Tough");
            adjectives.Add("Silky");
            adjectives.Add("Silky Smooth");
            adjectives.Add("Belligerent");
            adjectives.Add("Ring Tailed");
            adjectives.Add("Prominant");
            adjectives.Add("Willful");
            adjectives.Add("Undiscovered");
            adjectives.Add("Rough");
            adjectives.Add("Delerious");
            adjectives.Add("Dutch");
            adjectives.Add("Polish");
            adjectives.Add("Slow");
            adjectives.Add("Super Mad");  
            adjectives.Add("Hostile");
            adjectives.Add("Surly");
            adjectives.Add("Enraged");  
            adjectives.Add("Kilted");
            adjectives.Add("Spunky");
            adjectives.Add("Bodybuilding");
            adjectives.Add("Scrappy");
            adjectives.Add("Scotch");
            adjectives.Add("Daft");
            adjectives.Add("Glazed");
            adjectives.Add("Honey Glazed");
            adjectives.Add("Double Dunked");
            adjectives.Add("Greased");
            adjectives.Add("Greased");
            adjectives.Add("Greased");
            adjectives.Add("Greased Up");
            adjectives.Add("Oiled");
            adjectives.Add("Sunburned");
            adjectives.Add("Showbiz");
            adjectives.Add("Mediocre");
            adjectives.Add("Traveling");
            adjectives.Add("Motivational");
            adjectives.Add("Recalcitrant");

            // 'Distinguished' gets weight three, and 'Mutated' on the next line gets weight six.
            // Neither word appears anywhere else in the list.
            adjectives.Add("Distinguished"); adjectives.Add("Distinguished"); adjectives.Add("Distinguished"); 
            adjectives.Add("Mutated"); adjectives.Add("Mutated"); adjectives.Add("Mutated"); adjectives.Add("Mutated"); adjectives.Add("Mutated"); adjectives.Add("Mutated");

            adjectives.Add("Deformed");
            adjectives.Add("Deformed");
            adjectives.Add("Malformed");
            adjectives.Add("Subtle");
            adjectives.Add("Subliminal");
            adjectives.Add("Secret");
            adjectives.Add("Secret");
            adjectives.Add("Closeted"); adjectives.Add("Closeted"); adjectives.Add("Closeted");
            // 'Unbridled' once and 'Unleashed' three times on this line. With an earlier single,
            // 'Unleashed' reaches weight four. 'Uncaged' on the next line has weight three.
            adjectives.Add("Unbridled"); adjectives.Add("Unleashed");  adjectives.Add("Unleashed");  adjectives.Add("Unleashed");
            adjectives.Add("Uncaged"); adjectives.Add("Uncaged"); adjectives.Add("Uncaged");
            adjectives.Add("Novice");
            adjectives.Add("Quartz");
            adjectives.Add("Diamond");
            adjectives.Add("Soapy");
            adjectives.Add("Quilted");
            adjectives.Add("Wilted");
            adjectives.Add("Kosher");
            adjectives.Add("Kosher Dill");
            adjectives.Add("Halal");
            adjectives.Add("Jewish");
            adjectives.Add("Catholic");
            // Acronym entries are returned in capitals as written, for example 'BBQ Walrus'. No
            // casing is applied to any pick.
            adjectives.Add("OMG");
            adjectives.Add("WTF");
            adjectives.Add("BBQ");
            adjectives.Add("LOL");
            adjectives.Add("Undead");
            adjectives.Add("Crotchety");
            adjectives.Add("Kindred");
            adjectives.Add("Spirited");
            adjectives.Add("Jolly");
            adjectives.Add("Jolly Old");
            adjectives.Add("Acrid");
            adjectives.Add("Acidic");
            adjectives.Add("Hasidic");
            adjectives.Add("Former");
            adjectives.Add("Shocking");
            adjectives.Add("Ecological");
            adjectives.Add("Homestyle");
            adjectives.Add("BBW");
            adjectives.Add("M4F");
            adjectives.Add("F4M");
            adjectives.Add("F4F");
            adjectives.Add("M4M");

            adjectives.Add("Freakin'"); adjectives.Add("Freakin'"); adjectives.Add("Flippin"); adjectives.Add("Darned");
            adjectives.Add("Wanted");
            adjectives.Add("Caustic");
            adjectives.Add("Angelic");
            adjectives.Add("Foaming");
            adjectives.Add("Jazz");
            adjectives.Add("Metal");
            adjectives.Add("Stone");
            adjectives.Add("Liquid");
            adjectives.Add("Original");
            adjectives.Add("Melted");
            adjectives.Add("Observant");
            adjectives.Add("Analog");
            adjectives.Add("Beefed");
            adjectives.Add("Corned");
            adjectives.Add("Touchy");
            adjectives.Add("Italian");
            adjectives.Add("French");
            adjectives.Add("Spanish");
            adjectives.Add("Equine");
            adjectives.Add("Round");
            adjectives.Add("Youthful");
            adjectives.Add("Heinous"); adjectives.Add("Heinous"); adjectives.Add("Heinous");
            adjectives.Add("Elemental");
            adjectives.Add("Psychedelic");
            adjectives.Add("Nema");
            adjectives.Add("Battle"); 
            adjectives.Add("Battle");
            adjectives.Add("War");
            adjectives.Add("War");
            adjectives.Add("Bitchy");
            adjectives.Add("Bitchy");
            adjectives.Add("Burping");
            adjectives.Add("Instant");
            adjectives.Add("Disagreeable");
            adjectives.Add("Sucky");
            adjectives.Add("Sacred");
            adjectives.Add("Titillating");
            adjectives.Add("Suntanned");
            adjectives.Add("Arch");
            adjectives.Add("Pygmy");


            // Compound entries are added only at the top level. The 'yet' entries call
            // GetAdjective(true), which skips this block, so the recursion stops after one level;
            // passing false there would make every call start further calls without end. There are
            // seven 'yet' templates and two noun-based ones, so 'X yet Y' is the most common
            // compound form.
            if (!noCompoundNouns)
            {
                // Noun-based adjectives such as 'Toad Faced' or 'Pirate Mouthed'. Each GetNoun
                // call here builds the full noun list and generates nine wordoids, whether or not
                // this entry is the one picked.
                adjectives.Add(GetNoun() + " Faced");
                adjectives.Add(GetNoun() + " Mouthed");
                // Seven independent 'X yet Y' entries, each built from two fresh non-compound
                // picks, for example 'Sweaty yet Regal'. Nothing compares the halves, so 'Wild yet
                // Wild' is possible, and heavy weights like the eighteen copies of 'Wild' make it
                // more frequent.
                adjectives.Add(GetAdjective(true) + " yet " + GetAdjective(true));
                adjectives.Add(GetAdjective(true) + " yet " + GetAdjective(true));
                adjectives.Add(GetAdjective(true) + " yet " + GetAdjective(true));
                adjectives.Add(GetAdjective(true) + " yet " + GetAdjective(true));
                adjectives.Add(GetAdjective(true) + " yet " + GetAdjective(true));
                adjectives.Add(GetAdjective(true) + " yet " + GetAdjective(true));
                adjectives.Add(GetAdjective(true) + " yet " + GetAdjective(true));
            }
            // The upper bound follows adjectives.Count, which is nine larger when compound entries
            // were added, so the same line serves both modes without change.
            return adjectives[Utility.Random.Next_i(0, adjectives.Count - 1)];
        }

        /// <summary>
        /// Sets the player's Name and Gender from one randomly chosen name-gender pair and appends
        /// ' (Carrier)' to the name. Both properties are written from the same GenderName value, so
        /// they always agree. For example, the pair ('Gaia', Female) sets Name to 'Gaia (Carrier)'
        /// and Gender to Female. Every entry is listed once, so all are equally weighted, and since
        /// only Male and Female pairs are listed, no other Gender value is ever assigned here.
        /// </summary>
        public static void SetRandomMothershipName(Player player)
        {
            List<GenderName> names = new List<GenderName>();

            names.Add(new GenderName("Mercury", Gender.Male));
            names.Add(new GenderName("Apollo", Gender.Male));
            names.Add(new GenderName("Sol", Gender.Male));

            names.Add(new GenderName("Orcus", Gender.Male));
            names.Add(new GenderName("Bromius", Gender.Male));
            names.Add(new GenderName("Glycon", Gender.Male));
            names.Add(new GenderName("Mantus", Gender.Male));
            names.Add(new GenderName("Messor", Gender.Male));
            names.Add(new GenderName("Nemesis", Gender.Male));
            names.Add(new GenderName("Promitor", Gender.Male));

            

            names.Add(new GenderName("Ra", Gender.Male));
            names.Add(new GenderName("Helios", Gender.Male));
            names.Add(new GenderName("Odin", Gender.Male));
            
            names.Add(new GenderName("Rama", Gender.Male));
            names.Add(new GenderName("Vishnu", Gender.Male));
            names.Add(new GenderName("Quetzacoatl", Gender.Male));


            // Female-gendered entries follow the male ones. The order has no effect on selection,
            // because the pick is a single random index over the whole list.
            names.Add(new GenderName("Aurora", Gender.Female));
            
            names.Add(new GenderName("Ceres", Gender.Female));
            names.Add(new GenderName("Decima", Gender.Female));
            names.Add(new GenderName("Invidia", Gender.Female));
            names.Add(new GenderName("Nox", Gender.Female));
            names.Add(new GenderName("Shiva", Gender.Female));
            names.Add(new GenderName("Nintu", Gender.Female));
            names.Add(new GenderName("Gaia", Gender.Female));
            names.Add(new GenderName("Bastet", Gender.Female));
            names.Add(new GenderName("Isis", Gender.Female));
            names.Add(new GenderName("Nike", Gender.Female));
            

            // One index picks both the name and its gender together. The copy of the struct in
            // 'name' holds the pair that is then written to the player.
            GenderName name = names[Utility.Random.Next_i(0, names.Count - 1)];
            // The suffix is appended after the base name with a space and parentheses, so every
            // name set here ends in ' (Carrier)'.
            player.Name = name.Name + " (Carrier)";
            player.Gender = name.Gender;
        }

        /// <summary>
        /// Pairs a display name with its Gender so that both live in one list and are read from one
        /// index. Being a struct, a GenderName is copied on assignment, so the local read from the
        /// list is a separate value from the list element.
        /// </summary>
        struct GenderName
        {
            /// <summary>
            /// Public mutable fields. The only code shown that reads them copies the pair out of
            /// the list and then reads both fields, without writing to them.
            /// </summary>
            public Gender Gender;
            public string Name;

            /// <summary>
            /// Takes the name first and the gender second, the reverse of the field declaration
            /// order. Every list entry above passes its arguments in this constructor order.
            /// </summary>
            public GenderName(string n, Gender g)
            {
                Name = n;
                Gender = g;
            }
        }

        /// <summary>
        /// Builds a designation from optional pieces appended in a fixed order: capitals, then
        /// optional mixed-case letters, an optional hyphen, a number or a lowercase letter, and an
        /// optional suffix after a space. Each piece depends only on its own Chance or Next_i
        /// calls, except that the mixed-case letters are nested. Trace: two capitals 'KX', no extra
        /// letters, hyphen, number 214, then suffix case 1 with numeral 'IV' gives 'KX-214 MkIV'.
        /// </summary>
        internal static string GetRandomShipName()
        {
            StringBuilder sb = new StringBuilder();

            // Next_i is called with 1 and 2, and the loop appends one capital per unit of the
            // result, so this run contributes one or two capitals when Next_i stays within its
            // arguments.
            int numCaps = Utility.Random.Next_i(1, 2);
            for (int i = 0; i < numCaps; i++)
            {
                sb.Append(GetRandomCap());
            }
            // An independent test that can add one more capital after the loop, so the leading run
            // of capitals can be longer than the loop count, for example 'KXB-214'.
            if (Utility.Chance(0.2f))
            {
                sb.Append(GetRandomCap());
            }
            // Nested tests: a second mixed-case letter is tried only when the first was added, and
            // a third only when the second was, so at most three are appended and a long run needs
            // every outer test to pass.
            if (Utility.Chance(0.2f))
            {
                sb.Append(GetRandomEitherCase());
                if (Utility.Chance(0.2f))
                {
                    sb.Append(GetRandomEitherCase());
                    if (Utility.Chance(0.2f))
                    {
                        sb.Append(GetRandomEitherCase());
                    }
                }
            }
            // The hyphen is independent of what comes before and after, so both 'KX214' and
            // 'KX-214' shapes occur.
            if (Utility.Chance(0.6f))
            {
                sb.Append("-");
            }
            // The main identifier is either a number from Next_i(1, 455) or, when this test fails,
            // a single lowercase letter. Both are appended directly after the letters or the
            // hyphen, giving for example 'KX-214' or 'KX-q'.
            if (Utility.Chance(0.8f))
            {
                // StringBuilder.Append(int) writes the decimal digits of the value with no
                // padding, so designations differ in length, for example 'KX-7' against 'KX-214'.
                sb.Append(Utility.Random.Next_i(1, 455));
            }
            else
            {
                sb.Append(GetRandomLower());
            }
            // Suffix stage: when this test passes, a space is appended first, and then one of six
            // suffix styles follows. When it fails, the designation ends at the identifier.
            if (Utility.Chance(0.4f))
            {
                sb.Append(" ");
                // n drives the switch. The cases cover 0 through 5, matching the arguments given
                // to Next_i. With no default case, a value outside them would leave the string
                // ending in the space appended just above.
                int n = Utility.Random.Next_i(0, 5);
                switch (n)
                {
                    // A single capital letter after the space, for example 'KX-214 B'.
                    case 0:
                        sb.Append(GetRandomCap());
                        break;
                    // 'Mk' directly followed by a Roman numeral with no space between them, for
                    // example 'KX-214 MkVII'.
                    case 1: // Mk of the series
                        sb.Append("Mk");
                        sb.Append(GetRandomNumeral());
                        break;
                    // 'Bloc' followed by a Roman numeral, with a space between them only when the
                    // inner test passes, giving 'Bloc III' or 'BlocIII'.
                    case 2: // Bloc of the series
                        sb.Append("Bloc");
                        if (Utility.Chance(0.7f))
                        {
                            sb.Append(" ");
                        }
                        sb.Append(GetRandomNumeral());
                        break;
                    // Appends a space and a capital taken from the char codes 65 to 71, which
                    // cover 'A' through 'G'. This case adds its own space on top of the one
                    // appended before the switch, so the letter follows two spaces, for example
                    // 'KX-214  C'.
                    case 3: // class quality indicator
                        sb.Append(" " + ((char)(Utility.Random.Next_i(65, 71))));
                        break;
                    // 'V. ' or 'V' followed by an Arabic number from Next_i(1, 12), chosen by a
                    // Chance(0.5f) test, giving for example 'V. 7' or 'V7'.
                    case 4:
                        if (Utility.Chance(0.5f))
                        {
                            sb.Append("V. " + Utility.Random.Next_i(1, 12).ToString());
                        }
                        else
                        {
                            sb.Append("V" + Utility.Random.Next_i(1, 12).ToString());
                        }
                        break;
                    // 'Series ' followed by either a Roman numeral or an Arabic number from
                    // Next_i(1, 12), chosen by a Chance(0.5f) test, giving for example 'Series IX'
                    // or 'Series 11'.
                    case 5:
                        sb.Append("Series ");
                        if (Utility.Chance(0.5f))
                        {
                            sb.Append(GetRandomNumeral());
                        }
                        else
                        {
                            sb.Append(Utility.Random.Next_i(1, 12).ToString());
                        }
                        break;
                }

            }

            // Returns the assembled designation. The loop above appends at least one capital for
            // any loop count of one or more, so in that case the result starts with a capital
            // letter.
            return sb.ToString();
        }

        /// <summary>
        /// Casts a code from Next_i(65, 90), the range of 'A' to 'Z', to a char. Concatenating it
        /// with an empty string turns the char into a one-character string.
        /// </summary>
        static string GetRandomCap()
        {
            return "" + ((char)(Utility.Random.Next_i(65, 90)));
        }

        /// <summary>
        /// Same conversion for the codes 97 to 122, the range of 'a' to 'z', giving one lowercase
        /// letter as a string.
        /// </summary>
        static string GetRandomLower()
        {
            return "" + ((char)(Utility.Random.Next_i(97, 122)));
        }

        /// <summary>
        /// A Chance(0.5f) test picks the case. The lowercase branch returns early, and otherwise a
        /// capital is returned, so exactly one letter comes back either way.
        /// </summary>
        static string GetRandomEitherCase()
        {
            if (Utility.Chance(0.5f)) return GetRandomLower();
            return GetRandomCap();
        }

        static string GetRandomNumeral()
        {
            switch (Utility.Random.Next_i(1, 10))
            {
                case 1:
                    return "I";
                case 2:
                    return "II";
                case 3:
                    return "III";
                case 4:
                    return "IV";
                case 5:
                    return "V";
                case 6:
                    return "VI";
                case 7:
                    return "VII";
                case 8:
                    return "VIII";
                case 9:
                    return "IX";
                case 10:
                    return "X";

            }
            // Supplies 'I' for any value that no case matches, so the method returns a non-empty
            // numeral on every path, and the compiler accepts it because the switch has no
            // default.
            return "I";
        }

        /// <summary>
        /// Possessive pronoun for a Gender value. Female, Male and Trans have their own mappings,
        /// and any other Gender value falls through to 'its'. The comparisons run in order and each
        /// returns at once, so only the first match counts.
        /// </summary>
        internal static string GetGenderPronoun(Gender gender)
        {
            if (gender == Gender.Female) return "her";
            if (gender == Gender.Male) return "his";
            if (gender == Gender.Trans) return "zer";
            return "its";
        }

        /// <summary>
        /// Reflexive form matching GetGenderPronoun: 'herself', 'himself' and 'zerself' for the
        /// three mapped values, and 'itself' for any other Gender value, so the two methods stay
        /// consistent for the same input.
        /// </summary>
        internal static string GetGenderSelfNoun(Gender gender)
        {
            if (gender == Gender.Female) return "herself";
            if (gender == Gender.Male) return "himself";
            if (gender == Gender.Trans) return "zerself";
            return "itself";
        }

        /// <summary>
        /// Returns one canned chat line from a list rebuilt on each call. A few lines are repeated
        /// ('WHY' is added twice), which doubles their weight, and the rest appear once each.
        /// Irregular spelling, capitals and runs of spaces are part of the text and are returned
        /// unchanged.
        /// </summary>
        internal static string GetEmbarassingComment()
        {
            List<string> l = new List<string>();
            l.Add("i am the ultimate juggalo");
            l.Add("lol what am i doing");
            l.Add("u all suck");
            l.Add("i am the most skilled");
            l.Add("i pooped my pants");

            l.Add("i smell the worst now");
            l.Add("HEIL");
            l.Add("lol wher am i???");
            l.Add("why do girls always laugh at me");
            l.Add("im soooooooooooooooooooooooo awsome");
            l.Add("i could waste you all in 2 seconds");
            l.Add("using soap is for wimps");
            l.Add("my dad is THE GOVERNOR");
            l.Add("lol i am so pretty");
            l.Add("found out i have eye herpes");
            l.Add("i love cosmos");
            l.Add("firefly sucks");
            l.Add("my rash is really bad now");
            l.Add("you are soooooooooo dead");
            l.Add("everyone except me is a dork");
            l.Add("im about to BREAK");
            l.Add("chillax");
            // The \" escape places a literal double-quote character in the text. Every other line
            // is a plain literal with no escapes.
            l.Add("hit my milestone today. 1\" neckbeard.");
            l.Add("queen sucks");
            l.Add("i am a human toilet lol");
            l.Add("colledge is for nerds");
            l.Add("mine curves really bad straight down lol");
            l.Add("i could do a magic trick that would make your HEAD SPIN");
            l.Add("SHUT         UP.");

            // 'WHY' is added twice in a row, so it has weight two. Lowercase 'why' and 'why?'
            // further down are different strings and count separately.
            l.Add("WHY");
            l.Add("WHY");
            l.Add("NO");
            l.Add("NO SHUT UP");
            l.Add("NO YOU SHUT UP");
            l.Add("NO WHY");

            l.Add("ITs me! Im back!!!!!");
            l.Add("i can smoke four cigarettes at once");
            l.Add("i can chug four diet mountin dews");
            l.Add("OH FOR THE LOVE OF");
            l.Add("penis?");
            l.Add("i am NOT specal needs");
            l.Add("wht is HAPPNING TO MEEEEEEEEEEEEEE");
            l.Add("WHY IS LIFE SO HARD");
            l.Add("NO ONE DESERVES HOW MY FACE LOOKS.");
            l.Add("you might say im a bird collector");
            l.Add("lol im so random");
            l.Add("lol im so silly");
            l.Add("lol im funny!");
            l.Add("my friends say i am the funniest of all of them");
            l.Add("my friends say i should be a comedian");
            l.Add("you might say im a tru gangster");
            l.Add("gettin trashed on boons farm. u?");
            l.Add("the reason im so skilled is partly my specialized gamer mouse");
            l.Add("i need to calm down");
            l.Add("I USED TO BE SO HOT. WHAT HAPPENED");

            l.Add("COVER ME WILL YOU!!!!!!!!");
            l.Add("YOU CANT HANDLE ME");
            l.Add("get ready to lose lol");
            l.Add("im gonna pwn yall");
            l.Add("HOLD THE FORT WHILE I DO THIS MISSION");
            l.Add("my guns dont work");
            l.Add("really?");
            l.Add("why");
            l.Add("why?");
            l.Add("are you dumb?");
            l.Add("ARE YOU DUMB????");
            l.Add("my special skill is i can get drunk with no alcohol. jealous?");
            l.Add("i can fart on my sister");

            l.Add("my love is unknown");
            l.Add("my love cannot be stopped");
            l.Add("MY LOVE WILL FIND A WAY");
            l.Add("i always had a thing for superheros");
            l.Add("why would u say THAT????");
            l.Add("NO. JUST BE QUIET.");
            l.Add("CHOO CHOOOOOO");
            l.Add("usually I key the car thats parked next to me. not everyone can be a rebel");
            l.Add("calm down");

            l.Add("i am so smart");
            l.Add("not likely because im smarter than you");
            l.Add("i am hard but i can be so gentle");
            l.Add("i am a true beast");
            l.Add("are u rad enuff to HANG with ME?");

            l.Add("i made my car a LOT faster");
            l.Add("my friend can modify guns");
            l.Add("my friend is smarter than you");
            l.Add("i didnt need those 2 fingers anyway");
            l.Add("i failed math but jokes on them");
            l.Add("its time for me to shine");
            l.Add("i am a gentleman and a baller");
            l.Add("exept ur wrong");
            l.Add("HAHA");
            l.Add("HA!");
            l.Add("im not an idiot. actually the opposite");
            l.Add("this just delightful");
            l.Add("no one can sing like me");
            l.Add("look what youv gotten us all into");
            l.Add("its not my fault");
            l.Add("the police have never caught me.");
            l.Add("im wild");
            l.Add("i will always win");
            l.Add("stop whining");
            l.Add("im not whining");
            l.Add("im pissed");
            l.Add("i was always the sassiest");
            l.Add("im a rly big huey lewis and the news fan");
            l.Add("I cant right now, okay?  I JUST CANT");
            l.Add("someone get over here and change me i poopeded my pants again.");
            l.Add("green day basically started punk music");
            l.Add("remember kim jong il?");
            l.Add("i just drank all this glue lol");
            l.Add("BRB I JUST GOT STUCK IN AN INTERTUBE");
            l.Add("whats a good website to discretely buy adult diapers?");
            l.Add("my grandpa was a horse thief, but I'm not really any good at it");
            l.Add("THAZ THE THIRD TIME U SAY THAT 2 ME, IDIOT");
            l.Add("I'm pregnant on victory");
            l.Add("guys, my rash, it's getting worse");
            l.Add("I think my rash is changing me");
            l.Add("lol this rash is super chill");
            l.Add("i say im a gurl in video games to get xtra stuff lol");
            l.Add("my parents just don't get it");
            l.Add("wish my mom would just LEAVE ME ALONE");
            l.Add("my mom is in for it now");
            // Same index pick as the other lists. Adding or removing lines above needs no change
            // here, because the bound comes from l.Count.
            return l[Utility.Random.Next_i(0, l.Count - 1)];
        }

        /// <summary>
        /// Returns one consonant or consonant cluster from a weighted list. When previousLetter is
        /// null or empty, 'c' (weight four) and 'y' (weight two) are added, and otherwise they are
        /// left out. The list then holds 52 entries instead of 46, so for example 'b' has weight
        /// four out of 52 at the start of a word and four out of 46 elsewhere. In this class, only
        /// the leading consonant of a word's first syllable receives an empty argument.
        /// </summary>
        internal static string GetConsonant(string previousLetter)
        {
            List<string> l = new List<string>();

            l.Add("b");
            l.Add("b");
            l.Add("b");
            l.Add("b");
            // Only an empty previousLetter adds 'c', so inside GetWordoid a lone 'c' can appear
            // only as the first letter of a word. The 'ck' cluster below is added unconditionally
            // and can appear anywhere in the word.
            if (string.IsNullOrEmpty(previousLetter))
            {
                l.Add("c");
                l.Add("c");
                l.Add("c");
                l.Add("c");
            }
            l.Add("ck");
            l.Add("ck");
            l.Add("d");
            l.Add("d");
            l.Add("d");
            l.Add("f");
            l.Add("f");
            l.Add("f");
            l.Add("g");
            l.Add("g");
            l.Add("h");
            l.Add("j");
            l.Add("k");
            l.Add("l");
            l.Add("l");
            l.Add("m");
            l.Add("m");
            l.Add("m");
            l.Add("n");
            l.Add("n");
            l.Add("n");
            l.Add("p");
            l.Add("p");
            l.Add("p");
            // 'qu' is a two-letter entry. When it ends a syllable, GetWordoid passes on 'u' as the
            // last letter, and since the next pick only tests for emptiness, the next syllable
            // still opens with a consonant.
            l.Add("qu");
            l.Add("r");
            l.Add("r");
            l.Add("r");
            l.Add("s");
            l.Add("s");
            l.Add("s");
            l.Add("t");
            l.Add("t");
            l.Add("t");
            l.Add("t");
            l.Add("th");
            l.Add("th");
            l.Add("v");
            l.Add("w");
            l.Add("w");
            l.Add("w");
            l.Add("w");
            // The 'y' condition mirrors the 'c' one: 'y' can only be the first letter of a word,
            // and any other 'y' in GetWordoid output comes from the final-'w' replacement.
            if (string.IsNullOrEmpty(previousLetter))
            {
                l.Add("y");
                l.Add("y");
            }
            // The bounds follow l.Count, which is 52 or 46 depending on the branches taken above,
            // so the pick stays within the list in both cases.
            return l[Utility.Random.Next_i(0, l.Count - 1)];
        }

        /// <summary>
        /// Returns one vowel or vowel pair, each entry with weight one. 'oo' is added only when
        /// previousLetter is non-empty, giving seven entries instead of six, so 'oo' can never open
        /// a word. In this class the argument is empty only when a word's first syllable skips its
        /// leading consonant.
        /// </summary>
        internal static string GetVowel(string previousLetter)
        {
            List<string> l = new List<string>();
            l.Add("a");
            l.Add("e");
            l.Add("ee");
            l.Add("i");
            l.Add("o");
            // The test is the reverse of the one in GetConsonant: here an entry is added when a
            // previous letter exists, not when it is missing.
            if (!string.IsNullOrEmpty(previousLetter))
            {
                l.Add("oo");
            }
            l.Add("u");

            // Bounds follow l.Count, so both the six-entry and the seven-entry list are covered by
            // the same line.
            return l[Utility.Random.Next_i(0, l.Count - 1)];
        }

        /// <summary>
        /// Builds an optional leading consonant, a vowel and an optional trailing consonant.
        /// previousLetter is reassigned inside each Append, so every pick receives the piece
        /// emitted just before it rather than the argument passed in. Example: starting from ''
        /// with the test passing, 'b', then 'a', then a trailing 'ck' gives 'back'.
        /// </summary>
        internal static string GetSyllable(string previousLetter)
        {
            StringBuilder sb = new StringBuilder();

            // A leading consonant is always added when previousLetter is non-empty, and the ||
            // short-circuit means Chance is not even called then. Only an empty argument, the
            // start of a word, lets a Chance(0.9f) test decide, so a syllable can open with a
            // vowel only at the start of a word.
            if (!string.IsNullOrEmpty(previousLetter) || Utility.Chance(0.9f))
            {
                // The assignment inside the argument both appends the piece and stores it, so the
                // vowel pick on the next line sees a non-empty previousLetter and may return 'oo'.
                sb.Append(previousLetter = GetConsonant(previousLetter));
            }
            // The vowel is always appended, so every syllable has at least one character.
            // GetWordoid relies on this when it reads the last character and slices the syllable
            // from index 1.
            sb.Append(previousLetter = GetVowel(previousLetter));
            // The trailing consonant receives the vowel just picked, which is never empty, so it
            // never yields a lone 'c' or 'y'.
            if (Utility.Chance(0.5f))
            {
                sb.Append(previousLetter = GetConsonant(previousLetter));
            }

            // Returns between one and five characters: an optional consonant piece of up to two
            // letters, one or two vowel letters, and another optional piece of up to two letters.
            return sb.ToString();
        }

        /// <summary>
        /// Joins one to four syllables into an invented capitalised word. The last character of
        /// each syllable is passed to the next GetSyllable call, so later syllables always open
        /// with a consonant. Trace with two syllables: 'bam' becomes 'Bam' and hands on 'm'; the
        /// second syllable comes out as 'wow', which as the last one ends in 'w' and becomes 'woy';
        /// the result is 'Bamwoy'.
        /// </summary>
        internal static string GetWordoid()
        {
            StringBuilder sb = new StringBuilder();
            // Next_i is called with 1 and 4, and the loop runs once per syllable, so the word
            // length grows with this count.
            int syllables = Utility.Random.Next_i(1, 4);
            // Starting empty lets the first syllable skip its consonant and use the start-only 'c'
            // and 'y', while 'oo' stays out of a word-initial vowel.
            string last_letter = "";
            for (int i = 0; i < syllables; i++)
            {
                // Passes the previous syllable's last character, or an empty string on the first
                // pass. GetConsonant and GetVowel only test the argument for being null or empty,
                // so the exact letter passed does not matter.
                string syllable = GetSyllable(last_letter ?? "");
                // Only the final character is handed on, not the whole previous piece, so after
                // 'qu' the next syllable sees 'u', and after 'ck' it sees 'k'.
                last_letter = syllable.Substring(syllable.Length - 1, 1);
                // Capitalises the first character of the first syllable only, by splitting it into
                // its first character and the rest. This is valid because every syllable has at
                // least one character, and all pieces are lowercase, so the result starts with
                // exactly one capital.
                if (i == 0) syllable = syllable.Substring(0, 1).ToUpper() + syllable.Substring(1, syllable.Length - 1);
                // On the last syllable a final 'w' is replaced by 'y'. The check runs after the
                // capitalisation step, so a one-syllable word such as 'taw' becomes 'Taw' and then
                // 'Tay'.
                if (i == syllables - 1 && syllable[syllable.Length - 1] == 'w')
                {
                    syllable = syllable.Substring(0, syllable.Length - 1) + "y";
                }
                sb.Append(syllable);
            }
            // Returns the joined syllables. GetNoun calls this nine times per call and
            // GetRandomName may call it directly, so this is the most frequently run method in the
            // class.
            return sb.ToString();
        }
    }

}
