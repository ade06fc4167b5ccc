// Tests of PaletoBankHeist: one test a job, then the rules the jobs rest on, through Main as the host joins it.
using System;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using HeistHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PaletoBankHeist.Tests
{
    /// <summary>
    /// Each test calls Program.Start, drives frames through script lines passed to Program.Run, and
    /// asserts on what Stage prints to Console, which lands in screen. The tests share Stage's and
    /// World's static state, which is why parallel test runs are turned off for the whole assembly.
    /// </summary>
    public class HeistTests
    {
        private const int Keycard = 3;
        private const int Teller = 1;
        /// <summary>
        /// Script line that moves the player to the bank door. ContextAwayFromTheDoorStartsNothing
        /// goes to the same X and Z with Y 6466.5, about 5.5 units off, where Context starts
        /// nothing.
        /// </summary>
        private const string Door = "goto -112.5949 6460.961 31.4641";
        /// <summary>
        /// Collects everything printed to Console during one test. Seen reads it and empties it.
        /// </summary>
        private readonly StringWriter screen = new StringWriter();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own writer. Resetting
        /// the current directory undoes the temporary folder set by
        /// SettingsAreUsedAndUnreadableOnesFallBackToMainsDefaults.
        /// </summary>
        public HeistTests()
        {
            Console.SetOut(screen);
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        // Plays example/heist.txt from one of its sections up to another (to its end without one).
        private static void Play(string from, string until = null)
        {
            // The from header line is itself run, and playing stays true once set. The until check
            // comes first, so reaching the until header stops before it runs. For example,
            // Play("start", "keycard") runs "# start" and every line up to "# keycard".
            bool playing = false;
            // The script is read from the base directory, not the current one, so a test that
            // changes the current directory still finds it.
            foreach (string line in File.ReadLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "heist.txt")))
            {
                if (line == "# " + until) return;
                playing |= line == "# " + from;
                if (playing) Program.Run(line);
            }
        }

        private static void Run(params string[] lines)
        {
            foreach (string line in lines) Program.Run(line);
        }

        private string Seen()
        {
            // Seen returns only what was printed since its last call. A bare Seen() call throws
            // away earlier output so that later asserts look only at new lines.
            string text = screen.ToString();
            screen.GetStringBuilder().Clear();
            return text;
        }

        private static Ped[] People()
        {
            // Every ped except the player's own character.
            return Stage.Entities.OfType<Ped>().Where(ped => ped != Game.Player.Character).ToArray();
        }

        private static Entity MapObject(int model)
        {
            // Single throws unless exactly one entity has this model, so this call also checks
            // that the object is unique.
            return Stage.Entities.Single(entity => entity.Model == model);
        }

        private static int Count(string text, string line)
        {
            // Splits on '\n' and trims line ends, so a '\r' left by Windows line endings does not
            // stop a match.
            return text.Split('\n').Count(shown => shown.TrimEnd() == line);
        }

        [Fact]
        public void ScriptStartMarksTheBank()
        {
            Program.Start(Keycard);
            // Blips are only printed inside a frame, so one frame has to pass after the start.
            Run("wait 1");

            Assert.Contains("blip added: Blaine County Savings Bank", Seen());
        }

        [Fact]
        public void ContextAtTheDoorLoadsTheHeist()
        {
            Program.Start(Keycard);
            Play("start", "keycard");

            string seen = Seen();
            Assert.Contains("help: Press ~INPUT_CONTEXT~ to begin the robbery.", seen);
            Assert.Contains("subtitle: Please Wait, Loading Heist Assets...", seen);
            Assert.NotNull(Stage.Find("prop_cs_swipe_card"));
            Assert.Equal(5, People().Length);
            Assert.Equal(2, People().Count(ped => ped.Model == "a_m_y_business_02"));
            Assert.NotNull(Stage.Find("v_med_corlowfilecab"));
            Assert.NotNull(Stage.Find("prop_ld_keypad_01b"));
            // Heading of this map object after loading. VaultOpensOnTwoCashTrolleys expects 150
            // for the same object once the vault is open.
            Assert.Equal(45f, MapObject(-1185205679).Rotation.Z);
            Assert.False(MapObject(-353187150).FreezePosition);
            Assert.False(MapObject(-1666470363).FreezePosition);
            Assert.False(MapObject(-1184592117).FreezePosition);
        }

        [Fact]
        public void KeycardOpensTheVault()
        {
            Program.Start(Keycard);
            Play("start", "keycard");
            Entity card = Stage.Find("prop_cs_swipe_card");
            // Puts the player 3 units from the card along X. At that distance the card's blip
            // appears, but the next assert shows there is no help prompt yet.
            Game.Player.Character.Position = new Vector3(card.Position.X + 3f, card.Position.Y, card.Position.Z);
            Seen();
            Run("wait 1");
            string seen = Seen();
            Assert.Contains("blip added: prop_cs_swipe_card", seen);
            Assert.DoesNotContain("help:", seen);

            Run("goto prop_cs_swipe_card", "press Context");
            // Picking up the card removes it from the world, and its blip goes with it.
            Assert.Null(Stage.Find("prop_cs_swipe_card"));
            Run("goto prop_ld_keypad_01b", "press Context", "wait 200");

            seen = Seen();
            Assert.Contains("blip removed: prop_cs_swipe_card", seen);
            Assert.Contains("help: Press ~INPUT_CONTEXT~ to use the keycard.", seen);
            Assert.Contains("sound: HACKING_SUCCESS", seen);
            Assert.Contains("fake wanted level: 5", seen);
            Assert.Contains("sound: vault_unlock", seen);
            Assert.All(People(), ped => Assert.True(Stage.IsCowering(ped)));
        }

        [Fact]
        public void IntimidatedTellerSwipesTheCard()
        {
            Program.Start(Teller);
            Play("start", "teller");
            Assert.Contains("subtitle: intimidate the tellers", Seen());
            Ped teller = (Ped)Stage.Find("a_m_y_business_02");
            Vector3 start = teller.Position;

            // Within wait 100 the teller has moved more than one unit but has not yet swiped. By
            // the extra wait 600 he has swiped and stands within 0.01 of the fixed point.
            Run("aim a_m_y_business_02", "wait 100");
            Assert.True(teller.Position.DistanceTo(start) > 1f);
            Assert.DoesNotContain("sound: HACKING_SUCCESS", Seen());

            Run("wait 600");
            string seen = Seen();
            Assert.Contains("sound: HACKING_SUCCESS", seen);
            Assert.Contains("sound: vault_unlock", seen);
            Assert.True(teller.Position.DistanceTo(new Vector3(-102.6499f, 6471.845f, 30.6267f)) < 0.01f);
        }

        [Fact]
        public void VaultOpensOnTwoCashTrolleys()
        {
            Program.Start(Keycard);
            Play("start", "first trolley");

            string seen = Seen();
            Assert.Equal(2, Count(seen, "blip added: hei_prop_hei_cash_trolly_01"));
            Assert.Equal(150f, MapObject(-1185205679).Rotation.Z);
            Assert.Contains("subtitle: Grab the ~g~cash.", seen);
        }

        [Fact]
        public void GrabbingFillsTheTakeAndPutsTheBagBackOn()
        {
            Program.Start(Keycard);
            Play("start", "second trolley");

            string seen = Seen();
            // Each ROBBERY_MONEY_TOTAL line counts as one pile grabbed. For two piles the HUD line
            // is "hud: TAKE | ESDOLLA 111000 111,000".
            int piles = Count(seen, "sound: ROBBERY_MONEY_TOTAL");
            Assert.True(piles > 0);
            Assert.Contains("hud: TAKE | ESDOLLA " + piles * 55500 + " " + (piles * 55500).ToString("N0"), seen);
            Assert.Null(Stage.Find("hei_p_m_bag_var22_arm_s"));
            // Stage.Variation gives 0 for a component that was never set, so 1 shows that
            // component 9 was set.
            Assert.Equal(1, Stage.Variation(Game.Player.Character, 9));

            Play("second trolley", "escape");
            Assert.Contains("subtitle: Leave the bank.", Seen());
        }

        [Fact]
        public void LosingTheCopsPaysTheTake()
        {
            Program.Start(Keycard);
            Play("start", "escape");
            // The take is computed the same way as in the grabbing test: piles times 55500.
            int take = Count(Seen(), "sound: ROBBERY_MONEY_TOTAL") * 55500;

            Run(Door);
            string seen = Seen();
            Assert.Contains("wanted level: 5", seen);
            Assert.Contains("subtitle: Lose the cops.", seen);

            // Clearing the wanted level and running one frame pays the take and despawns every
            // ped.
            Run("wanted 0", "wait 1");
            Assert.Contains("money: " + take, Seen());
            Assert.Equal(take, Game.Player.Money);
            Assert.Empty(People());
        }

        [Fact]
        public void ShootingMakesEveryoneCower()
        {
            Program.Start(Keycard);
            Play("start", "keycard");
            Assert.DoesNotContain(People(), Stage.IsCowering);

            // The shot only sets a World flag. The scripts see it during the frames that the shoot
            // line runs.
            Run("shoot");
            Assert.All(People(), ped => Assert.True(Stage.IsCowering(ped)));

            // Firing in the frame that starts the heist, before anyone is spawned.
            Program.Start(Keycard);
            // Press and Shoot only set flags, and RunFrame is the frame that reads them. Firing in
            // the same frame that starts the heist must still spawn all five peds.
            Run(Door);
            Stage.Press(Control.Context);
            Stage.Shoot();
            Stage.RunFrame();
            Assert.Equal(5, People().Length);
        }

        [Fact]
        public void SettingsAreUsedAndUnreadableOnesFallBackToMainsDefaults()
        {
            // Uses a unique temporary folder so that the ini file cannot affect other tests.
            // CashStackValue is a number and is used. WantedLevel cannot be read, so the expected
            // wanted level is 5, the same as in LosingTheCopsPaysTheTake.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "scripts"));
            File.WriteAllText(Path.Combine(folder, "scripts", "BlaineBankHeist.ini"), "[settings]\nCashStackValue=1000\nWantedLevel=three\n");
            // Main looks for scripts/BlaineBankHeist.ini under the current directory. Play still
            // reads heist.txt from the base directory.
            Directory.SetCurrentDirectory(folder);

            Program.Start(Keycard);
            Play("start", "escape");
            Run(Door);

            string seen = Seen();
            Assert.Contains("hud: TAKE | ESDOLLA 1000 1,000", seen);
            Assert.Contains("wanted level: 5", seen);
        }

        [Fact]
        public void ContextAwayFromTheDoorStartsNothing()
        {
            Program.Start(Keycard);
            // Context is pressed once at the start position and once 5.5 units from the door.
            // Neither press may show help, load the heist or spawn anyone.
            Run("press Context", "goto -112.5949 6466.5 31.4641", "press Context", "wait 1");

            string seen = Seen();
            Assert.DoesNotContain("help:", seen);
            Assert.DoesNotContain("Loading Heist Assets", seen);
            Assert.Empty(People());
        }

        [Fact]
        public void WithMpheist3EachTrolleysPileIsWorthWhatItHolds()
        {
            // Main draws cash or gold from its own unseeded Random: play until both have come up.
            bool cash = false, gold = false;
            // Capped at 40 heists, so the test still ends if one outcome never comes up. The loop
            // also stops as soon as both have been seen.
            for (int heist = 0; heist < 40 && !(cash && gold); heist++)
            {
                Program.Start(Keycard, "mpheist3");
                Play("start", "second trolley");

                string seen = Seen();
                bool goldHeist = seen.Contains("subtitle: Grab the ~y~gold.");
                Assert.True(goldHeist || seen.Contains("subtitle: Grab the ~g~cash."));
                // Both trolleys in one heist carry the same load, so exactly two blips share one
                // model.
                Assert.Equal(2, Count(seen, "blip added: " + (goldHeist ? "ch_prop_gold_trolly_01c" : "ch_prop_ch_cash_trolly_01c")));
                // The take after one pile is 90500 for gold and 55500 for cash.
                Assert.Contains(goldHeist ? "hud: TAKE | ESDOLLA 90500 90,500" : "hud: TAKE | ESDOLLA 55500 55,500", seen);
                gold |= goldHeist;
                cash |= !goldHeist;
            }
            Assert.True(cash && gold);
        }

        [Fact]
        public void EachTapGrabsAPileAndOnlyAnEmptyTrolleyEndsTheGrab()
        {
            Program.Start(Keycard);
            Play("start", "first trolley");
            // Goes to the first trolley and presses Context to start the grab. The output up to
            // this point is then thrown away.
            Run("goto -107.5093 6475.6724 31.0997", "press Context", "wait 200");
            Seen();

            // Two taps and one release event add one pile: 55500.
            Run("press CursorAccept", "wait 10", "press FrontendAccept", "wait 10", "event RELEASE_CASH_DESTROY", "wait 10");
            Assert.Contains("hud: TAKE | ESDOLLA 55500 55,500", Seen());
            // Two more events without a new tap add only one more pile, to 111000, never 166500.
            // The bag object is still there, so the grab has not ended.
            Run("event RELEASE_CASH_DESTROY", "wait 10", "event RELEASE_CASH_DESTROY", "wait 300");
            string seen = Seen();
            Assert.Contains("hud: TAKE | ESDOLLA 111000 111,000", seen);
            Assert.DoesNotContain("166500", seen);
            Assert.NotNull(Stage.Find("hei_p_m_bag_var22_arm_s"));

            // A further tap and event bring the take to 166500. This time the bag object is
            // removed and component 9 is set to 1, so the grab has ended.
            Run("press CursorAccept", "wait 300", "event RELEASE_CASH_DESTROY", "wait 220");
            Assert.Contains("hud: TAKE | ESDOLLA 166500 166,500", Seen());
            Assert.Null(Stage.Find("hei_p_m_bag_var22_arm_s"));
            Assert.Equal(1, Stage.Variation(Game.Player.Character, 9));
        }

        [Fact]
        public void DeathPaysNothingAndTheHeistCanStartAgain()
        {
            Program.Start(Keycard);
            Play("start", "escape");
            // Dying during the escape fails the heist. The expected money is 0 and no peds are
            // left.
            Run(Door, "die", "wait 1");

            string seen = Seen();
            Assert.Contains("notification: Heist Failed", seen);
            Assert.Equal(0, Game.Player.Money);
            Assert.Empty(People());

            // The player is still at the door, so Context loads the heist again with all five
            // peds. Replaying up to the first trolley shows a take of 0, so the earlier take does
            // not carry over.
            Run("press Context", "wait 1");
            Assert.Contains("subtitle: Please Wait, Loading Heist Assets...", Seen());
            Assert.Equal(5, People().Length);
            Play("keycard", "first trolley");
            Assert.Contains("hud: TAKE | ESDOLLA 0 0", Seen());
        }
    }
}
