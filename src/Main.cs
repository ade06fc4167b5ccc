/*
 * Runs a scripted bank robbery at one fixed building as a ScriptHookVDotNet script, with all the
 * work done in the per-tick handler. Standing near the entrance and pressing the context control
 * starts the RobberyIndex state machine. Its setup stage spawns tellers, hostages, a keypad and a
 * cabinet, then hands control to one of two randomly chosen vault-opening sequences: Index1, where
 * the player finds a keycard and swipes it, or Index2, where a teller is forced to swipe. Both
 * sequences return by setting RobberyIndex to 50. From there the script spawns two loaded trolleys
 * and swings the vault door open. The player empties each trolley through a separate grabbingscene
 * state machine that adds to the take, and the take is paid out once the player leaves and loses
 * the wanted level. All progress lives in instance fields shared across ticks, and the cleanup
 * stage resets the flags and counters the next run depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using GTA;
using GTA.Math;
using GTA.Native;

namespace PaletoBankHeist
{
    /// <summary>
    /// Every spawned entity, scene handle and stage counter is an instance field. Each stage runs
    /// over many ticks and has to find what an earlier tick created. The only entry points are the
    /// constructor and the Tick handler.
    /// </summary>
    public class Main : Script
    {
        /// <summary>
        /// Settings loaded once in the constructor and read there only; nothing is written back.
        /// </summary>
        private ScriptSettings KeysData;

        /// <summary>
        /// Set to 1 or 2 during setup; 1 starts the keycard sequence (Index1) and 2 the teller
        /// sequence (Index2).
        /// </summary>
        private int variationchoice;
        /// <summary>
        /// Picks one of four fixed keycard spots when Index1 starts; each value has its own
        /// position and rotation.
        /// </summary>
        private int variationchoicekeycard;
        /// <summary>
        /// Running yaw of the vault door. It is copied from the door after setup turns the door to
        /// 45, and stage 60 raises it by 0.5 per tick.
        /// </summary>
        private float rotationz;
        private Prop keycard;
        private Prop _keypad;
        private Prop cabinet;
        private Prop VaultDoor;
        private Prop cart1;
        private Prop cart2;
        /// <summary>
        /// Model name of the pile attached to the player's left hand on each grab; stage 50 sets it
        /// together with the trolley type.
        /// </summary>
        private string grabProp;
        private Prop cashProp;
        /// <summary>
        /// Colour-coded word appended to the grab subtitle and prompts; it always matches the
        /// trolley type chosen in stage 50.
        /// </summary>
        private string valuable;
        /// <summary>
        /// scenegrabbing01 and scenegrabbing02 are the synchronized scenes the grab loop rebuilds.
        /// 01 mostly carries the player and bag, and 02 the grab and the trolley. 04 and 05 hold
        /// the poses the trolleys get when spawned.
        /// </summary>
        private int scenegrabbing01;
        private int scenegrabbing02;
        private int scenegrabbing04;
        private int scenegrabbing05;
        /// <summary>
        /// Phase where a trolley's emptying animation starts. It is copied from cart1phase or
        /// cart2phase when that trolley's grab begins, and case 20 applies it on the first grab so
        /// the trolley resumes from its spawned pose.
        /// </summary>
        private float startingphase;
        private float cart1phase;
        private float cart2phase;
        /// <summary>
        /// Amount added to take for each completed grab: cashstackvalue for cash trolleys,
        /// goldbarvalue for gold trolleys.
        /// </summary>
        private int pilevalue;
        /// <summary>
        /// True when cash trolleys were spawned, false for gold; it chooses between green dollar
        /// blips and yellow blips in stage 50.
        /// </summary>
        private bool cashblip;
        private int Vault_Sound;
        /// <summary>
        /// Gates the grab loop at the end of onTick. It is set when a trolley's grab prompt is
        /// accepted and cleared only when the exit animation in grabbingscene 40 finishes.
        /// </summary>
        private bool cashgrabbingactive;
        private float phase;
        /// <summary>
        /// The trolley being emptied right now; every grab scene is anchored at its position and
        /// yaw.
        /// </summary>
        private Prop cart;
        /// <summary>
        /// Bag prop animated with the player during a grab, while DelDuffel hides the worn bag; it
        /// is deleted when the exit animation ends.
        /// </summary>
        private Prop bagProp;
        /// <summary>
        /// Tellers are created on every setup. Hostages are created only while their field is null,
        /// and cleanup nulls them.
        /// </summary>
        private Ped teller1;
        private Ped teller2;
        private Ped Hostage1;
        private Ped Hostage2;
        private Ped Hostage3;
        /// <summary>
        /// Possible start phases for cash trolleys; one is drawn at random per trolley, so each
        /// begins part-emptied. A session ends when the trolley scene reaches phase 1, so a higher
        /// start leaves less animation and fewer grabs.
        /// </summary>
        private List<float> startingphasevalues = new List<float>();
        /// <summary>
        /// Gold trolleys draw only from four later phases, the lowest being 0.4768047, so they
        /// start further along the emptying animation than most cash draws.
        /// </summary>
        private List<float> startingphasevaluesgold = new List<float>();

        /// <summary>
        /// Trolley spawn points. cart1Pos and cart2Pos also centre the 1.2 m grab prompts in stage
        /// 70, so moving a trolley means moving both uses together.
        /// </summary>
        private Vector3 cart1Pos = new Vector3(-107.5093f, 6475.6724f, 31.0997f);
        private Vector3 cart1Rot = new Vector3(0f, -0f, -134.7226f);
        private Vector3 cart2Pos = new Vector3(-102.8901f, 6476.819f, 31.0997f);
        private Vector3 cart2Rot = new Vector3(0f, -0f, 142.1328f);
        /// <summary>
        /// Trolley animation phase saved when a batch of grabs drains. The idle and exit stages
        /// rebuild the trolley scene at this phase, so the emptied amount carries across batches.
        /// </summary>
        private float scenephase = 0f;
        /// <summary>
        /// Set by the first press of a batch; case 20 sees it, builds the grab scenes once and
        /// clears it again.
        /// </summary>
        private bool grabbingreset = false;
        /// <summary>
        /// Defaults used only until the constructor reads the ini, whose fallbacks are these same
        /// numbers.
        /// </summary>
        private int cashstackvalue = 55500;
        private int goldbarvalue = 90500;
        /// <summary>
        /// True when the DLC check in the constructor fails; stage 50 then spawns the older trolley
        /// model and always offers cash.
        /// </summary>
        private bool old = false;
        /// <summary>
        /// Grab loop stage: -1 idle, 0 intro, 10 idle between grabs, 20 grabbing, 30 exit start, 40
        /// waiting for the exit to finish.
        /// </summary>
        private int grabbingscene = -1;
        /// <summary>
        /// Running total drawn on the HUD from stage 60 on. It goes into Game.Player.Money only
        /// when stage 90 ends with no wanted level, and it is zeroed if the player dies.
        /// </summary>
        private int take = 0;
        private bool triggerreset = false;
        private bool fixvault = false;
        /// <summary>
        /// Marks which trolleys have been started. Each flag hides its trolley's prompt, and both
        /// together move RobberyIndex to 80.
        /// </summary>
        private bool FirstCart = false;
        private bool SecondCart = false;
        /// <summary>
        /// Count of queued grabs, from 0 to 4. Each press adds one and raises the scene rate, and
        /// each RELEASE_CASH_DESTROY event removes one and pays pilevalue.
        /// </summary>
        private int Multiply = 0;
        /// <summary>
        /// Keeps later presses in a batch from setting grabbingreset again, so the grab scenes are
        /// rebuilt once per batch; it is cleared when Multiply drains to 0 and when the exit
        /// finishes.
        /// </summary>
        private bool noresets = false;
        private float scenerate = 1f;
        /// <summary>
        /// firsttime1 and firsttime2 make case 20 apply startingphase only on the first grab of a
        /// session; the exit stage sets them back to true.
        /// </summary>
        private bool firsttime1 = true;
        private bool firsttime2 = true;
        private bool firsttime3 = true;
        private float grabbingscenephase = 0f;
        /// <summary>
        /// Guards the one-time trolley re-pose on entering stage 70; cleanup clears it.
        /// </summary>
        private bool loaddict = false;
        /// <summary>
        /// Makes the cower tasks run once per heist, whichever gets there first: the shooting check
        /// or a sequence stage.
        /// </summary>
        private bool startcower = false;
        private Vector3 hostage1pos = new Vector3(-112.2016f, 6468.882f, 30.6224f);
        private Vector3 hostage1rot = new Vector3(0f, -0f, -29.1871f);
        private Vector3 hostage2pos = new Vector3(-113.2558f, 6469.9f, 30.6227f);
        private Vector3 hostage2rot = new Vector3(0f, -0f, -31.1871f);
        private Vector3 hostage3pos = new Vector3(-114.2868f, 6468.985f, 30.6217f);
        private Vector3 hostage3rot = new Vector3(0f, -0f, -34.6431f);
        /// <summary>
        /// Stars shown as a fake wanted level inside and applied for real on leaving. The
        /// constructor replaces this initial 4 with the ini value, whose fallback is 5.
        /// </summary>
        private int wantedlevel = 4;

        public Main()
        {

            // Keys missing from the file fall back to the default passed to each GetValue call.
            KeysData = ScriptSettings.Load("scripts//BlaineBankHeist.ini");

            cashstackvalue = KeysData.GetValue("settings", "CashStackValue", 55500);
            goldbarvalue = KeysData.GetValue("settings", "GoldBarValue", 90500);
            wantedlevel = KeysData.GetValue("settings", "WantedLevel", 5);

            // Only these listed phases are ever used as trolley starts; both lists are filled once
            // and never change.
            startingphasevalues.Add(0.1566388f);
            startingphasevalues.Add(0.2270681f);
            startingphasevalues.Add(0.2706637f);
            startingphasevalues.Add(0.3152093f);
            startingphasevalues.Add(0.3854617f);
            startingphasevalues.Add(0.4768047f);
            startingphasevalues.Add(0.5657866f);
            startingphasevalues.Add(0.6121115f);

            startingphasevaluesgold.Add(0.4768047f);
            startingphasevaluesgold.Add(0.5657866f);
            startingphasevaluesgold.Add(0.6121115f);
            startingphasevaluesgold.Add(0.6557924f);

            // The same coordinates are the 5 m start trigger in onTick and the 5 m exit check in
            // stage 80.
            Blip triggerblip = World.CreateBlip(new Vector3(-112.5949f, 6460.961f, 31.4641f));
            triggerblip.Sprite = (BlipSprite)434;
            triggerblip.Color = BlipColor.Green;
            triggerblip.IsShortRange = true;
            triggerblip.Name = "Blaine County Savings Bank";


            // IS_DLC_PRESENT is given the hashed pack name. A false result sets old, which
            // switches stage 50 to the older trolley model and cash only.
            var mpheist3Unlocked = Function.Call<bool>(Hash.IS_DLC_PRESENT, Function.Call<int>(Hash.GET_HASH_KEY, "mpheist3"));

            if(!mpheist3Unlocked)
            {
                old = true;
            }


            // onTick runs once per script tick and holds the whole heist; the key handler is
            // subscribed but has an empty body.
            Tick += onTick;
            KeyDown += onKeyDown;
        }


        /// <summary>
        /// False until the player starts the heist; cleanup sets it back, so the start prompt shows
        /// again after a run ends.
        /// </summary>
        bool active = false;
        /// <summary>
        /// Three stage counters drive the heist. RobberyIndex is the main flow, and Index1 and
        /// Index2 are the two vault-opening variants; -1 means a counter is idle. Only one variant
        /// runs per heist, and RobberyIndex sits at -1 until that variant sets it to 50.
        /// </summary>
        int RobberyIndex = -1;
        int Index1 = -1;
        int Index2 = -1;

        /// <summary>
        /// Marked unsafe because the task sequence handle in Index2 case 10 is passed to the
        /// natives by pointer. Script.Wait calls inside pause this whole handler, so no other stage
        /// advances during a model load or the one-second vault pause.
        /// </summary>
        private unsafe void onTick(object sender, EventArgs e)
        {

            if (!active)
            {
                // The start check uses IS_DISABLED_CONTROL_PRESSED rather than JUST_PRESSED, so
                // holding the control also works. With active set, the block below runs on this
                // same tick, and setup in RobberyIndex case 0 starts right away.
                if (Game.Player.Character.Position.DistanceTo(new Vector3(-112.5949f, 6460.961f, 31.4641f)) < 5f)
                {
                    DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to begin the robbery.");

                    var controllerButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, (int)GTA.Control.VehicleExit);
                    var keyboardButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, (int)GTA.Control.Context);

                    if (controllerButtonPressed || keyboardButtonPressed)
                    {
                        RobberyIndex = 0;
                        active = true;
                    }

                }
            
            }



            if (active)
            {

                // The take panel appears once the vault starts opening (stage 60) and stays
                // through the escape until cleanup.
                if (RobberyIndex >= 60)
                {
                    drawSprite2("timerbars", "all_black_bg", 0.89f, 0.97f, 0.21f, 0.04f);
                    drawText("TAKE", 0.88f, 0.961f, 0.3f, 255, 255, 255);
                    drawNumber(take, 0.92f, 0.952f, 0.48f, 114, 204, 114);
                }


                // Only checked after setup, because the tellers and hostages it tasks are created
                // in RobberyIndex case 0. The first shot makes all five peds cower, and startcower
                // stops it repeating and stops the sequence stages from re-issuing it.
                if (Index1 > -1 || Index2 > -1 || RobberyIndex > 0)
                {

                    if (!startcower)
                    {
                        if (Game.Player.Character.IsShooting)
                        {
                            Function.Call((Hash)0xA549131166868ED3, teller1, "CODE_HUMAN_STAND_COWER");
                            teller1.Task.Cower(-1);
                            Function.Call((Hash)0xA549131166868ED3, teller2, "CODE_HUMAN_STAND_COWER");
                            teller2.Task.Cower(-1);
                            Function.Call((Hash)0xA549131166868ED3, Hostage1, "CODE_HUMAN_STAND_COWER");
                            Hostage1.Task.Cower(-1);
                            Function.Call((Hash)0xA549131166868ED3, Hostage2, "CODE_HUMAN_STAND_COWER");
                            Hostage2.Task.Cower(-1);
                            Function.Call((Hash)0xA549131166868ED3, Hostage3, "CODE_HUMAN_STAND_COWER");
                            Hostage3.Task.Cower(-1);

                            startcower = true;
                        }
                    }
                }

                switch (Index1)
                {

                    case 0:

                        // The four branches differ only in position, rotation and a small upward
                        // offset applied after creation; each freezes the card so it stays on its
                        // surface.
                        variationchoicekeycard = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 5);

                        if (variationchoicekeycard == 1)
                        {
                            string pn = "prop_cs_swipe_card";
                            Model h = new Model(pn);
                            // Models follow the same load pattern throughout: request, then block
                            // this tick in 50 ms waits until loaded. The wait is skipped when the
                            // model is missing from the game archives or invalid.
                            h.Request(250);

                            if (h.IsInCdImage && h.IsValid)
                            {
                                while (!h.IsLoaded) Script.Wait(50);
                            }
                            keycard = World.CreateProp(h, new Vector3(-100.9927f, 6461.961f, 31.5123f), new Vector3(-90, 105.4208f, 0), false, true);
                            keycard.FreezePosition = true;
                            keycard.Position = new Vector3(-100.9927f, 6461.961f, (31.5123f + 0.03f));
                            h.MarkAsNoLongerNeeded();
                        }
                        if (variationchoicekeycard == 2)
                        {
                            string pn = "prop_cs_swipe_card";
                            Model h = new Model(pn);
                            h.Request(250);

                            if (h.IsInCdImage && h.IsValid)
                            {
                                while (!h.IsLoaded) Script.Wait(50);
                            }
                            keycard = World.CreateProp(h, new Vector3(-106.1033f, 6470.3423f, 31.4073f), new Vector3(-90, -84.0314f, 0), false, false);
                            keycard.FreezePosition = true;
                            keycard.Position = new Vector3(-106.1033f, 6470.3423f, (31.4073f + 0.026f));
                            h.MarkAsNoLongerNeeded();
                        }
                        if (variationchoicekeycard == 3)
                        {
                            string pn = "prop_cs_swipe_card";
                            Model h = new Model(pn);
                            h.Request(250);

                            if (h.IsInCdImage && h.IsValid)
                            {
                                while (!h.IsLoaded) Script.Wait(50);
                            }
                            keycard = World.CreateProp(h, new Vector3(-103.5287f, 6467.451f, 31.51f), new Vector3(-90, 171.0361f, 0), false, true);
                            keycard.FreezePosition = true;
                            keycard.Position = new Vector3(-103.5287f, 6467.451f, (31.51f + 0.0232f));
                            h.MarkAsNoLongerNeeded();
                        }
                        if (variationchoicekeycard == 4)
                        {
                            string pn = "prop_cs_swipe_card";
                            Model h = new Model(pn);
                            h.Request(250);

                            if (h.IsInCdImage && h.IsValid)
                            {
                                while (!h.IsLoaded) Script.Wait(50);
                            }
                            keycard = World.CreateProp(h, new Vector3(-113.6654f, 6471.4077f, 31.827f), new Vector3(-90, -100.4481f, 0), false, false);
                            keycard.FreezePosition = true;
                            keycard.Position = new Vector3(-113.6654f, 6471.4077f, (31.827f + 0.023f));
                            h.MarkAsNoLongerNeeded();
                        }

                        // Re-applies the keypad's spawn position and heading so the 1.5 m check in
                        // case 10 measures from the spot the player is later snapped to.
                        _keypad.Position = new Vector3(-102.2117f, 6472.1387f, 31.9263f);
                        _keypad.Rotation = new Vector3(0f, 0f, -44.4745f);

                        Index1 = 5;
                        break;
                    case 5:

                        // The blip is added only within 3.5 m, so the card has to be found by
                        // searching the room; picking it up needs 1.1 m.
                        GTA.UI.ShowSubtitle("Find the ~b~keycard.");

                        if(keycard != null)
                        {


                            if(Game.Player.Character.Position.DistanceTo(keycard.Position)<3.5f)
                            {
                                if(!keycard.CurrentBlip.Exists())
                                {
                                    keycard.AddBlip();
                                    keycard.CurrentBlip.Color = BlipColor.Blue;
                                    keycard.CurrentBlip.Sprite = (BlipSprite)498;
                                    keycard.CurrentBlip.Scale = 0.78f;
                                    keycard.CurrentBlip.IsFlashing = true;
                                }
                            }



                            if (Game.Player.Character.Position.DistanceTo(keycard.Position) < 1.1f)
                            {
                                DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to pickup the keycard.");

                                // JUST_PRESSED here and in the later prompts means a held control
                                // fires once instead of on every tick.
                                var controllerButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.VehicleExit);
                                var keyboardButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.Context);

                                if (controllerButtonPressed || keyboardButtonPressed)
                                {
                                    keycard.CurrentBlip.Remove();
                                    keycard.MarkAsNoLongerNeeded();
                                    keycard.Delete();

                                    // The real wanted level is forced to 0 at most inside stages,
                                    // and only stage 80 applies a real level. The stars seen
                                    // meanwhile come from SET_FAKE_WANTED_LEVEL.
                                    Game.Player.WantedLevel = 0;

                                    Index1 = 10;

                                }
                            }

                        
                        
                        }







                        break;
                    case 10:

                        GTA.UI.ShowSubtitle("Open the vault.");

                        if (Game.Player.Character.Position.DistanceTo(_keypad.Position) < 1.5f)
                        {
                            DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to use the keycard.");

                            var controllerButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.VehicleExit);
                            var keyboardButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.Context);

                            if (controllerButtonPressed || keyboardButtonPressed)
                            {
                                String weaponhash = "weapon_unarmed";
                                // The player is switched to unarmed and frozen so the swipe clips
                                // play on the mark set in case 15. Case 30 unfreezes them.
                                Function.Call(Hash.GIVE_WEAPON_TO_PED, Game.Player.Character, Function.Call<int>(Hash.GET_HASH_KEY, weaponhash), 200, false, true);
                                Game.Player.Character.FreezePosition = true;
                                Game.Player.WantedLevel = 0;

                                Index1 = 15;

                            }
                        }

                        break;
                    case 15:

                        // The player is snapped to the same stand point and heading that Index2
                        // case 15 gives teller1, which lines the keycard animation up with the
                        // keypad.
                        Game.Player.Character.Position = new Vector3(-102.6499f, 6471.845f, 30.6267f);
                        Game.Player.Character.Rotation = new Vector3(0.0775f, -0f, -47.416f);

                        Game.Player.Character.Task.PlayAnimation("anim@heists@keycard@", "enter");
                        Game.Player.WantedLevel = 0;

                        Index1 = 20;

                        break;
                    case 20:

                        // Each animation stage moves on when the previous clip is no longer
                        // playing, so enter, idle_a and exit run back to back and the wait lasts
                        // as long as each clip.
                        if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@heists@keycard@", "enter", 3))
                        {
                            Game.Player.Character.Task.PlayAnimation("anim@heists@keycard@", "idle_a");
                            Game.Player.WantedLevel = 0;

                            Index1 = 25;
                        }



                        break;
                    case 25:


                        if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@heists@keycard@", "idle_a", 3))
                        {

                            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "HACKING_SUCCESS", 0);
                            
                            Game.Player.Character.Task.PlayAnimation("anim@heists@keycard@", "exit");
                            Game.Player.WantedLevel = 0;


                            Index1 = 30;

                        }



                        break;

                    case 30:

                        if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@heists@keycard@", "exit", 3))
                        {

                            Game.Player.Character.FreezePosition = false;

                            // The vault door audio bank is requested before stage 50 plays the
                            // unlock sound at the door. The one-second wait that follows stalls
                            // the whole tick.
                            Function.Call(Hash.REQUEST_AMBIENT_AUDIO_BANK, "vault_door", 0, -1);

                            Script.Wait(1000);

                            // The fake level shows stars without spawning police while the real
                            // level stays 0.
                            Function.Call(Hash.SET_FAKE_WANTED_LEVEL, wantedlevel);
                            Game.Player.WantedLevel = 0;



                            Index1 = 35;

                        }


                        break;

                    case 35:
                        // If no shot set off the cowering yet, it is started here; then
                        // RobberyIndex takes over at 50 and Index1 goes idle so this switch does
                        // nothing more.
                        if (!startcower)
                        {
                            Function.Call((Hash)0xA549131166868ED3, teller1, "CODE_HUMAN_STAND_COWER");
                            teller1.Task.Cower(-1);

                            Function.Call((Hash)0xA549131166868ED3, teller2, "CODE_HUMAN_STAND_COWER");
                            teller2.Task.Cower(-1);

                            Function.Call((Hash)0xA549131166868ED3, Hostage1, "CODE_HUMAN_STAND_COWER");
                            Hostage1.Task.Cower(-1);

                            Function.Call((Hash)0xA549131166868ED3, Hostage2, "CODE_HUMAN_STAND_COWER");
                            Hostage2.Task.Cower(-1);

                            Function.Call((Hash)0xA549131166868ED3, Hostage3, "CODE_HUMAN_STAND_COWER");
                            Hostage3.Task.Cower(-1);

                            Game.Player.WantedLevel = 0;

                            startcower = true;
                        }

                        RobberyIndex = 50;

                        Index1 = -1;

                        break;

                }



                switch (Index2)
                {

                    case 0:

                        // Aiming at either teller moves this on, but only teller1 walks to the
                        // keypad whichever one was targeted. teller1's tasks are cleared so the
                        // sequence built in case 10 replaces its clipboard scenario.
                        GTA.UI.ShowSubtitle("intimidate the tellers");


                        if (Function.Call<bool>(Hash.IS_PLAYER_TARGETTING_ENTITY, Game.Player, teller1) || Function.Call<bool>(Hash.IS_PLAYER_TARGETTING_ENTITY, Game.Player, teller2))
                        {

                            _keypad.Position = new Vector3(-102.2117f, 6472.1387f, 31.9263f);
                            _keypad.Rotation = new Vector3(0f, 0f, -44.4745f);
                            teller1.AddBlip();
                            teller1.CurrentBlip.Sprite = (BlipSprite)480;
                            teller1.CurrentBlip.Color = BlipColor.Blue;
                            teller1.CurrentBlip.IsFlashing = false;
                            teller1.CurrentBlip.Scale = 0.72f;
                            teller1.Task.ClearAll();
                            teller1.Task.ClearAllImmediately();

                            if (!startcower)
                            {
                                Function.Call((Hash)0xA549131166868ED3, teller2, "CODE_HUMAN_STAND_COWER");
                                teller2.Task.Cower(-1);
                                Function.Call((Hash)0xA549131166868ED3, Hostage1, "CODE_HUMAN_STAND_COWER");
                                Hostage1.Task.Cower(-1);
                                Function.Call((Hash)0xA549131166868ED3, Hostage2, "CODE_HUMAN_STAND_COWER");
                                Hostage2.Task.Cower(-1);
                                Function.Call((Hash)0xA549131166868ED3, Hostage3, "CODE_HUMAN_STAND_COWER");
                                Hostage3.Task.Cower(-1);

                                Game.Player.WantedLevel = 0;

                                startcower = true;
                            }


                            Index2 = 10;

                        }


                        break;

                    case 10:

                        // Tasks given to ped 0 between OPEN_SEQUENCE_TASK and CLOSE_SEQUENCE_TASK
                        // are recorded into the sequence. Here that is a hands-up animation, a
                        // walk to a midpoint, then a walk to the keypad stand point. The handle is
                        // cleared once TASK_PERFORM_SEQUENCE has given it to teller1, and
                        // AlwaysKeepTask keeps the teller on it.
                        int sequence = 0;
                        Function.Call(Hash.OPEN_SEQUENCE_TASK, &sequence);
                        Function.Call(Hash.TASK_PLAY_ANIM, 0, "ped", "handsup", 4f, 0f, -1, 49, 0f, 0, 0, 0);
                        Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, 0, -107.4059f, 6466.7803f, 30.6267f, 1f, -1, 330f, -0.1f);
                        Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, 0, -102.6499f, 6471.845f, 30.6267f, 1f, -1, 330f, -0.1f);
                        Function.Call(Hash.SET_SEQUENCE_TO_REPEAT, sequence, false);
                        Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);
                        Function.Call(Hash.TASK_PERFORM_SEQUENCE, teller1, sequence);
                        Function.Call(Hash.CLEAR_SEQUENCE_TASK, &sequence);
                        teller1.AlwaysKeepTask = true;

                        Index2 = 15;
                        break;

                    case 15:

                        Game.Player.WantedLevel = 0;

                        // Once the teller is within 0.9 m of the keypad, its walk is cut and it is
                        // frozen and snapped to the same mark the player uses in Index1 case 15.
                        if (teller1.Position.DistanceTo(_keypad.Position) < 0.9f)
                        {
                            teller1.Task.ClearAllImmediately();
                            teller1.FreezePosition = true;
                            teller1.Position = new Vector3(-102.6499f, 6471.845f, 30.6267f);
                            teller1.Rotation = new Vector3(0.0775f, -0f, -47.416f);
                            teller1.Task.PlayAnimation("anim@heists@keycard@", "enter");

                            Index2 = 20;

                        }


                        break;

                    case 20:

                        // The same enter, idle_a, exit chain as Index1, played on teller1 and
                        // stepping on as each clip stops playing.
                        if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, teller1, "anim@heists@keycard@", "enter", 3))
                        {
                            teller1.Task.PlayAnimation("anim@heists@keycard@", "idle_a");
                            Game.Player.WantedLevel = 0;

                            Index2 = 25;
                        }



                        break;
                    case 25:


                        if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, teller1, "anim@heists@keycard@", "idle_a", 3))
                        {
                            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "HACKING_SUCCESS", 0);
                            teller1.Task.PlayAnimation("anim@heists@keycard@", "exit");
                            teller1.CurrentBlip.Remove();
                            Game.Player.WantedLevel = 0;

                            Index2 = 30;

                        }



                        break;

                    case 30:

                        if (!Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, teller1, "anim@heists@keycard@", "exit", 3))
                        {

                            teller1.FreezePosition = false;

                            // Same audio bank request as Index1 case 30 but without the one-second
                            // wait, so this variant hands over sooner.
                            Function.Call(Hash.REQUEST_AMBIENT_AUDIO_BANK, "vault_door", 0, -1);

                            Game.Player.WantedLevel = 0;

                            Index2 = 35;

                        }


                        break;
                    case 35:

                        // The teller goes back to cowering after the swipe, the fake stars go up,
                        // and RobberyIndex resumes at 50 while Index2 goes idle.
                        teller1.Task.Cower(-1);

                        Function.Call(Hash.SET_FAKE_WANTED_LEVEL, wantedlevel);
                        Game.Player.WantedLevel = 0;
                        RobberyIndex = 50;

                        Index2 = -1;


                        break;
                }

                switch (RobberyIndex)
                {

                    case 0:



                        // The long subtitle covers the blocking loads below, which can hold this
                        // tick for many 50 ms waits.
                        GTA.UI.ShowSubtitle("Please Wait, Loading Heist Assets...", 20000);

                        // Puts the worn bag on the player. Any bag prop left from an earlier grab
                        // is deleted so only one bag shows.
                        AddDuffel();
                        if (bagProp != null)
                        {
                            bagProp.Delete();
                        }


                        // Hostages are created only while their field is null. Cleanup nulls all
                        // three, so each run gets fresh ones with newly drawn models.
                        if (Hostage1 == null)
                        {
                            // Each listed case picks a ped model; any other value keeps the first
                            // model set just above.
                            int hosta1model = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 7);
                            string hostamodel1 = "a_m_y_stbla_01";

                            switch (hosta1model)
                            {

                                case 1: hostamodel1 = "a_m_y_stbla_01"; break;
                                case 2: hostamodel1 = "a_m_y_stbla_02"; break;
                                case 3: hostamodel1 = "a_f_y_tourist_01"; break;
                                case 4: hostamodel1 = "a_f_y_tourist_02"; break;
                                case 5: hostamodel1 = "a_m_m_stlat_02"; break;
                                case 6: hostamodel1 = "a_m_y_genstreet_01"; break;
                                case 7: hostamodel1 = "a_f_y_business_03"; break;
                            }

                            Model hostage1 = new Model(hostamodel1);
                            hostage1.Request(250);

                            // The ped is spawned persistent and untargettable, starts a standing
                            // scenario, then is put back on its exact position and rotation. The
                            // calls that follow turn off evasive dives, ragdoll and damage through
                            // the named natives, set several ped flags, and make it keep its task
                            // and ignore events.
                            if (hostage1.IsInCdImage && hostage1.IsValid)
                            {
                                while (!hostage1.IsLoaded) Script.Wait(50);
                                Ped newhostage1 = World.CreatePed(hostage1, hostage1pos, 0.0f);
                                newhostage1.CanBeTargetted = false;
                                newhostage1.IsPersistent = true;
                                newhostage1.RandomizeOutfit();
                                Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, newhostage1, "PROP_HUMAN_STAND_IMPATIENT", newhostage1.Position.X, newhostage1.Position.Y, newhostage1.Position.Z, 0f, -1, 0, 0);
                                newhostage1.Position = hostage1pos;
                                newhostage1.Rotation = hostage1rot;
                                Hostage1 = newhostage1;


                                Ped hostage = newhostage1;

                                Function.Call(Hash.SET_PED_CAN_EVASIVE_DIVE, hostage, 0);
                                Function.Call(Hash.SET_PED_CAN_RAGDOLL_FROM_PLAYER_IMPACT, hostage, 0);
                                Function.Call(Hash.SET_PED_RESET_FLAG, hostage, 249, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 185, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 108, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 106, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 208, true);
                                Function.Call((Hash)0x2F3C3D9F50681DE4, hostage, 1);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 208, true);
                                Function.Call(Hash.SET_PED_CAN_BE_TARGETTED, hostage, false);
                                Function.Call(Hash.SET_PED_CAN_RAGDOLL, hostage, false);
                                Function.Call((Hash)0xEA02E132F5C68722, hostage, false, false);
                                Function.Call((Hash)0x4328652AE5769C71, hostage, false);
                                Function.Call(Hash.SET_ENTITY_CAN_BE_DAMAGED, hostage, false);
                                Function.Call((Hash)0x02A0C9720B854BFA, hostage, false);
                                hostage.AlwaysKeepTask = true;
                                hostage.BlockPermanentEvents = true;
                            }
                        }
                        if (Hostage2 == null)
                        {
                            int hosta2model = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 7);
                            string hostamodel2 = "a_m_y_stbla_01";

                            switch (hosta2model)
                            {

                                case 1: hostamodel2 = "a_m_y_stbla_01"; break;
                                case 2: hostamodel2 = "a_m_y_stbla_02"; break;
                                case 3: hostamodel2 = "a_f_y_tourist_01"; break;
                                case 4: hostamodel2 = "a_f_y_tourist_02"; break;
                                case 5: hostamodel2 = "a_m_m_stlat_02"; break;
                                case 6: hostamodel2 = "a_m_y_genstreet_01"; break;
                                case 7: hostamodel2 = "a_f_y_business_03"; break;
                            }

                            Model hostage2 = new Model(hostamodel2);
                            hostage2.Request(250);

                            if (hostage2.IsInCdImage && hostage2.IsValid)
                            {
                                while (!hostage2.IsLoaded) Script.Wait(50);
                                Ped newhostage2 = World.CreatePed(hostage2, hostage2pos, 0.0f);
                                newhostage2.CanBeTargetted = false;
                                newhostage2.IsPersistent = true;
                                newhostage2.RandomizeOutfit();
                                Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, newhostage2, "PROP_HUMAN_STAND_IMPATIENT", newhostage2.Position.X, newhostage2.Position.Y, newhostage2.Position.Z, 0f, -1, 0, 0);
                                newhostage2.Position = hostage2pos;
                                newhostage2.Rotation = hostage2rot;
                                Hostage2 = newhostage2;

                                Ped hostage = newhostage2;

                                Function.Call(Hash.SET_PED_CAN_EVASIVE_DIVE, hostage, 0);
                                Function.Call(Hash.SET_PED_CAN_RAGDOLL_FROM_PLAYER_IMPACT, hostage, 0);
                                Function.Call(Hash.SET_PED_RESET_FLAG, hostage, 249, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 185, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 108, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 106, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 208, true);
                                Function.Call((Hash)0x2F3C3D9F50681DE4, hostage, 1);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 208, true);
                                Function.Call(Hash.SET_PED_CAN_BE_TARGETTED, hostage, false);
                                Function.Call(Hash.SET_PED_CAN_RAGDOLL, hostage, false);
                                Function.Call((Hash)0xEA02E132F5C68722, hostage, false, false);
                                Function.Call((Hash)0x4328652AE5769C71, hostage, false);
                                Function.Call(Hash.SET_ENTITY_CAN_BE_DAMAGED, hostage, false);
                                Function.Call((Hash)0x02A0C9720B854BFA, hostage, false);
                                hostage.AlwaysKeepTask = true;
                                hostage.BlockPermanentEvents = true;

                            }
                        }
                        if (Hostage3 == null)
                        {
                            int hosta3model = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 7);
                            string hostamodel3 = "a_m_y_stbla_01";

                            switch (hosta3model)
                            {

                                case 1: hostamodel3 = "a_m_y_stbla_01"; break;
                                case 2: hostamodel3 = "a_m_y_stbla_02"; break;
                                case 3: hostamodel3 = "a_f_y_tourist_01"; break;
                                case 4: hostamodel3 = "a_f_y_tourist_02"; break;
                                case 5: hostamodel3 = "a_m_m_stlat_02"; break;
                                case 6: hostamodel3 = "a_m_y_genstreet_01"; break;
                                case 7: hostamodel3 = "a_f_y_business_03"; break;
                            }

                            Model hostage3 = new Model(hostamodel3);
                            hostage3.Request(250);

                            if (hostage3.IsInCdImage && hostage3.IsValid)
                            {
                                while (!hostage3.IsLoaded) Script.Wait(50);
                                Ped newhostage3 = World.CreatePed(hostage3, hostage3pos, 0.0f);
                                newhostage3.CanBeTargetted = false;
                                newhostage3.IsPersistent = true;
                                newhostage3.RandomizeOutfit();
                                Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, newhostage3, "PROP_HUMAN_STAND_IMPATIENT", newhostage3.Position.X, newhostage3.Position.Y, newhostage3.Position.Z, 0f, -1, 0, 0);
                                newhostage3.Position = hostage3pos;
                                newhostage3.Rotation = hostage3rot;
                                Hostage3 = newhostage3;

                                Ped hostage = newhostage3;

                                Function.Call(Hash.SET_PED_CAN_EVASIVE_DIVE, hostage, 0);
                                Function.Call(Hash.SET_PED_CAN_RAGDOLL_FROM_PLAYER_IMPACT, hostage, 0);
                                Function.Call(Hash.SET_PED_RESET_FLAG, hostage, 249, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 185, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 108, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 106, true);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 208, true);
                                Function.Call((Hash)0x2F3C3D9F50681DE4, hostage, 1);
                                Function.Call(Hash.SET_PED_CONFIG_FLAG, hostage, 208, true);
                                Function.Call(Hash.SET_PED_CAN_BE_TARGETTED, hostage, false);
                                Function.Call(Hash.SET_PED_CAN_RAGDOLL, hostage, false);
                                Function.Call((Hash)0xEA02E132F5C68722, hostage, false, false);
                                Function.Call((Hash)0x4328652AE5769C71, hostage, false);
                                Function.Call(Hash.SET_ENTITY_CAN_BE_DAMAGED, hostage, false);
                                Function.Call((Hash)0x02A0C9720B854BFA, hostage, false);
                                hostage.AlwaysKeepTask = true;
                                hostage.BlockPermanentEvents = true;

                            }

                        }


                        // Both tellers come from this one model request, and unlike hostages they
                        // are created on every setup whatever the fields held.
                        string hostmodel = "a_m_y_business_02";
                        Model host = new Model(hostmodel);
                        host.Request(250);

                        if (host.IsInCdImage && host.IsValid)
                        {
                            while (!host.IsLoaded) Script.Wait(50);
                            Ped newhost = World.CreatePed(host, new Vector3(-110.9807f, 6470.0723f, 30.6226f), 157.0f);
                            newhost.CanBeTargetted = false;
                            newhost.IsPersistent = true;
                            newhost.RandomizeOutfit();
                            Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, newhost, "WORLD_HUMAN_CLIPBOARD", newhost.Position.X, newhost.Position.Y, newhost.Position.Z, 157.0f, -1, 0, 1);
                            newhost.Rotation = new Vector3(0.0788f, -0f, 146.2267f);
                            teller1 = newhost;

                            Ped host1 = newhost;

                            Function.Call(Hash.SET_PED_CAN_EVASIVE_DIVE, host1, 0);
                            Function.Call(Hash.SET_PED_CAN_RAGDOLL_FROM_PLAYER_IMPACT, host1, 0);
                            Function.Call(Hash.SET_PED_RESET_FLAG, host1, 249, true);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host1, 185, true);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host1, 108, true);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host1, 106, true);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host1, 208, true);
                            Function.Call((Hash)0x2F3C3D9F50681DE4, host1, 1);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host1, 208, true);

                            Function.Call(Hash.SET_PED_CAN_BE_TARGETTED, host1, false);
                            Function.Call(Hash.SET_PED_CAN_RAGDOLL, host1, false);
                            Function.Call((Hash)0xEA02E132F5C68722, host1, false, false);
                            Function.Call((Hash)0x4328652AE5769C71, host1, false);
                            Function.Call(Hash.SET_ENTITY_CAN_BE_DAMAGED, host1, false);
                            Function.Call((Hash)0x02A0C9720B854BFA, host1, false);
                            host1.AlwaysKeepTask = true;
                            host1.BlockPermanentEvents = true;

                        }

                        if (host.IsInCdImage && host.IsValid)
                        {
                            while (!host.IsLoaded) Script.Wait(50);
                            Ped newhost2 = World.CreatePed(host, new Vector3(-112.1722f, 6471.13f, 30.6222f), 157.0f);
                            newhost2.CanBeTargetted = false;
                            newhost2.IsPersistent = true;
                            newhost2.RandomizeOutfit();
                            Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, newhost2, "WORLD_HUMAN_CLIPBOARD", newhost2.Position.X, newhost2.Position.Y, newhost2.Position.Z, 157.0f, -1, 0, 1);
                            newhost2.Rotation = new Vector3(0.0788f, -0f, 146.2267f);
                            teller2 = newhost2;

                            Ped host2 = newhost2;

                            Function.Call(Hash.SET_PED_CAN_EVASIVE_DIVE, host2, 0);
                            Function.Call(Hash.SET_PED_CAN_RAGDOLL_FROM_PLAYER_IMPACT, host2, 0);
                            Function.Call(Hash.SET_PED_RESET_FLAG, host2, 249, true);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host2, 185, true);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host2, 108, true);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host2, 106, true);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host2, 208, true);
                            Function.Call((Hash)0x2F3C3D9F50681DE4, host2, 1);
                            Function.Call(Hash.SET_PED_CONFIG_FLAG, host2, 208, true);

                            Function.Call(Hash.SET_PED_CAN_BE_TARGETTED, host2, false);
                            Function.Call(Hash.SET_PED_CAN_RAGDOLL, host2, false);
                            Function.Call((Hash)0xEA02E132F5C68722, host2, false, false);
                            Function.Call((Hash)0x4328652AE5769C71, host2, false);
                            Function.Call(Hash.SET_ENTITY_CAN_BE_DAMAGED, host2, false);
                            Function.Call((Hash)0x02A0C9720B854BFA, host2, false);
                            host2.AlwaysKeepTask = true;
                            host2.BlockPermanentEvents = true;

                        }

                        // Unfreezes any prop of the two listed models within 3.5 m of this point.
                        Prop[] nearbyProps = World.GetNearbyProps(new Vector3(-111.48f, 6463.94f, 31.985f), 3.5f);

                        if (nearbyProps.Count() > 0)
                        {
                            for (int i = 0; i < nearbyProps.Count(); i++)
                            {

                                if (nearbyProps[i].Model == -353187150 || nearbyProps[i].Model == -1666470363)
                                {
                                    nearbyProps[i].FreezePosition = false;
                                }

                            }
                        }

                        // The prop of this model within 2 m becomes VaultDoor and is turned to yaw
                        // 45, the start of its swing in stage 60. rotationz below reads VaultDoor,
                        // so setup requires that prop to be present.
                        Prop[] nearbyPropstwo = World.GetNearbyProps(new Vector3(-104.6049f, 6473.444f, 31.7953f), 2f);

                        if (nearbyPropstwo.Count() > 0)
                        {
                            for (int i = 0; i < nearbyPropstwo.Count(); i++)
                            {

                                if (nearbyPropstwo[i].Model == -1185205679)
                                {
                                    nearbyPropstwo[i].Rotation = new Vector3(0, 0, 45f);
                                    VaultDoor = nearbyPropstwo[i];
                                }

                            }
                        }


                        // Unfreezes any prop of the listed model within 2 m of this point.
                        Prop[] nearbyPropsthree = World.GetNearbyProps(new Vector3(-108.9147f, 6469.105f, 31.9103f), 2f);

                        if (nearbyPropsthree.Count() > 0)
                        {
                            for (int i = 0; i < nearbyPropsthree.Count(); i++)
                            {

                                if (nearbyPropsthree[i].Model == -1184592117)
                                {
                                    nearbyPropsthree[i].FreezePosition = false;

                                }

                            }
                        }

                        rotationz = VaultDoor.Rotation.Z;

                        string cabinetmodel = "v_med_corlowfilecab";
                        Model cabinetmod = new Model(cabinetmodel);
                        cabinetmod.Request(250);

                        if (cabinetmod.IsInCdImage && cabinetmod.IsValid)
                        {
                            while (!cabinetmod.IsLoaded) Script.Wait(50);
                            cabinet = World.CreateProp(cabinetmod, new Vector3(-101.3901f, 6462.2427f, 30.6267f), new Vector3(0f, -0f, 134.8212f), false, false);
                            cabinet.FreezePosition = true;
                            cabinetmod.MarkAsNoLongerNeeded();
                        }

                        string keypadmodel = "prop_ld_keypad_01b";
                        Model keypadprop = new Model(keypadmodel);
                        keypadprop.Request(250);

                        if (keypadprop.IsInCdImage && keypadprop.IsValid)
                        {
                            while (!keypadprop.IsLoaded) Script.Wait(50);
                            Model keypadlol = keypadprop;
                            _keypad = World.CreateProp(keypadlol, new Vector3(-102.2117f, 6472.1387f, 31.9263f), new Vector3(0f, 0f, -44.4745f), false, false);
                            _keypad.FreezePosition = true;
                            keypadlol.MarkAsNoLongerNeeded();
                        }



                        // Loading the grab animation dictionary here means the later LoadDict
                        // calls inside stage and grab code return at once rather than blocking.
                        LoadDict("anim@heists@ornate_bank@grab_cash");


                        // Only values 1 and 2 move the heist on. Setting RobberyIndex to -1 parks
                        // the main switch while the chosen variant runs.
                        variationchoice = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 3);

                        if (variationchoice == 1)
                        {
                            Index1 = 0;
                            RobberyIndex = -1;
                        }
                        if (variationchoice == 2)
                        {
                            Index2 = 0;
                            RobberyIndex = -1;
                        }

                        break;

                    // Both trolleys get the same handling in every branch. A synchronized scene at
                    // the trolley's position and yaw plays cart_cash_dissapear, its phase is set
                    // to the drawn start and its rate to 0, and the forced animation update
                    // applies that frozen pose at once.
                    case 50:

                        if (old)
                        {
                            grabProp = "hei_prop_heist_cash_pile";

                            Model prop = new Model("hei_prop_hei_cash_trolly_01");
                            prop.Request(250);
                            if (prop.IsInCdImage && prop.IsValid)
                            {
                                while (!prop.IsLoaded) Script.Wait(50);
                                cart1 = World.CreateProp(prop, cart1Pos, cart1Rot, true, false);
                                cart1.Position = cart1Pos;
                                cart1.FreezePosition = true;

                                Random rd = new Random();
                                // The same Random instance draws the start for both trolleys, so
                                // each trolley can start at a different point of the list.
                                startingphase = startingphasevalues[rd.Next(startingphasevalues.Count)];
                                cart1phase = startingphase;
                                scenegrabbing04 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart1.Position.X, cart1.Position.Y, cart1.Position.Z, 0.0f, 0.0f, cart1.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart1, scenegrabbing04, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -4f, 1);
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing04, startingphase);
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing04, 0.0f);
                                Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart1);
                                cashblip = true;

                                cart2 = World.CreateProp(prop, cart2Pos, cart2Rot, true, false);
                                cart2.Position = cart2Pos;
                                cart2.FreezePosition = true;

                                startingphase = startingphasevalues[rd.Next(startingphasevalues.Count)];
                                cart2phase = startingphase;
                                scenegrabbing05 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart2.Position.X, cart2.Position.Y, cart2.Position.Z, 0.0f, 0.0f, cart2.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart2, scenegrabbing05, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -4f, 1);
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing05, startingphase);
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing05, 0.0f);
                                Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart2);

                                pilevalue = cashstackvalue;
                                valuable = "~g~cash.";

                            }
                        }

                        if (!old)
                        {
                            // Random.Next(1, 21) yields 1 to 20. Values 10 to 20 (11 of 20) give
                            // cash and 1 to 9 (9 of 20) give gold, about 55% against 45%.
                            Random rand = new Random();
                            int eventvalue = rand.Next(1, 21);

                            if (eventvalue >= 10)
                            {
                                grabProp = "hei_prop_heist_cash_pile";

                                Model prop = new Model("ch_prop_ch_cash_trolly_01c");
                                prop.Request(250);
                                if (prop.IsInCdImage && prop.IsValid)
                                {
                                    while (!prop.IsLoaded) Script.Wait(50);
                                    cart1 = World.CreateProp(prop, cart1Pos, cart1Rot, true, false);
                                    cart1.Position = cart1Pos;
                                    cart1.FreezePosition = true;

                                    Random rd = new Random();
                                    startingphase = startingphasevalues[rd.Next(startingphasevalues.Count)];
                                    cart1phase = startingphase;
                                    scenegrabbing04 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart1.Position.X, cart1.Position.Y, cart1.Position.Z, 0.0f, 0.0f, cart1.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart1, scenegrabbing04, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -4f, 1);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing04, startingphase);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing04, 0.0f);
                                    Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart1);
                                    cashblip = true;

                                    cart2 = World.CreateProp(prop, cart2Pos, cart2Rot, true, false);
                                    cart2.Position = cart2Pos;
                                    cart2.FreezePosition = true;

                                    startingphase = startingphasevalues[rd.Next(startingphasevalues.Count)];
                                    cart2phase = startingphase;
                                    scenegrabbing05 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart2.Position.X, cart2.Position.Y, cart2.Position.Z, 0.0f, 0.0f, cart2.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart2, scenegrabbing05, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -4f, 1);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing05, startingphase);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing05, 0.0f);
                                    Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart2);

                                    pilevalue = cashstackvalue;
                                    valuable = "~g~cash.";

                                }
                            }
                            if (eventvalue < 10)
                            {
                                //goldbar
                                grabProp = "ch_prop_gold_bar_01a";

                                Model prop = new Model("ch_prop_gold_trolly_01c");
                                prop.Request(250);
                                if (prop.IsInCdImage && prop.IsValid)
                                {
                                    while (!prop.IsLoaded) Script.Wait(50);
                                    cart1 = World.CreateProp(prop, cart1Pos, cart1Rot, true, false);
                                    cart1.Position = cart1Pos;
                                    cart1.FreezePosition = true;

                                    Random rd = new Random();

                                    startingphase = startingphasevaluesgold[rd.Next(startingphasevaluesgold.Count)];
                                    cart1phase = startingphase;
                                    scenegrabbing04 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart1.Position.X, cart1.Position.Y, cart1.Position.Z, 0.0f, 0.0f, cart1.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart1, scenegrabbing04, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -4f, 1);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing04, cart1phase);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing04, 0.0f);
                                    Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart1);
                                    // Gold trolleys clear cashblip, so the blip block below uses
                                    // the yellow style and valuable reads gold.
                                    cashblip = false;



                                    cart2 = World.CreateProp(prop, cart2Pos, cart2Rot, true, false);
                                    cart2.Position = cart2Pos;
                                    cart2.FreezePosition = true;

                                    startingphase = startingphasevaluesgold[rd.Next(startingphasevaluesgold.Count)];
                                    cart2phase = startingphase;
                                    scenegrabbing05 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart2.Position.X, cart2.Position.Y, cart2.Position.Z, 0.0f, 0.0f, cart2.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart2, scenegrabbing05, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -4f, 1);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing05, cart2phase);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing05, 0.0f);
                                    Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart2);
                                    valuable = "~y~gold.";
                                    pilevalue = goldbarvalue;


                                }
                            }
                        }

                        // Exactly one of these two blocks runs, since they test cashblip and its
                        // negation.
                        if (cashblip)
                        {
                            cart1.AddBlip();
                            cart1.CurrentBlip.Sprite = BlipSprite.DollarSign;
                            cart1.CurrentBlip.Color = BlipColor.Green;
                            cart1.CurrentBlip.IsShortRange = true;

                            cart2.AddBlip();
                            cart2.CurrentBlip.Sprite = BlipSprite.DollarSign;
                            cart2.CurrentBlip.Color = BlipColor.Green;
                            cart2.CurrentBlip.IsShortRange = true;
                        }
                        if (!cashblip)
                        {
                            cart1.AddBlip();
                            cart1.CurrentBlip.Sprite = (BlipSprite)618;
                            cart1.CurrentBlip.Color = BlipColor.Yellow;
                            cart1.CurrentBlip.IsShortRange = true;

                            cart2.AddBlip();
                            cart2.CurrentBlip.Sprite = (BlipSprite)618;
                            cart2.CurrentBlip.Color = BlipColor.Yellow;
                            cart2.CurrentBlip.IsShortRange = true;
                        }



                        // Played at the door's position once, just before the swing starts in
                        // stage 60.
                        Function.Call(Hash.PLAY_SOUND_FROM_COORD, -1, "vault_unlock", VaultDoor.Position.X, VaultDoor.Position.Y, VaultDoor.Position.Z, "dlc_heist_fleeca_bank_door_sounds", 0, 0, 0);


                        RobberyIndex = 60;
                        break;
                    case 60:

                        // The door turns 0.5 degrees per tick from the 45 set in setup. About 210
                        // ticks take it to 150, where it is clamped and the grab stage begins.
                        if (VaultDoor.Rotation.Z < 150)
                        {
                            rotationz += 0.5f;
                            VaultDoor.Rotation = new Vector3(0f, 0f, rotationz);
                        }

                        if (VaultDoor.Rotation.Z >= 150)
                        {
                            VaultDoor.Rotation = new Vector3(0f, 0f, 150f);

                            RobberyIndex = 70;
                        }






                        break;

                    case 70:

                        GTA.UI.ShowSubtitle("Grab the " + valuable);

                        // On the first tick of this stage both trolleys are re-posed at their
                        // stored phases with rate 0. scenegrabbing02 ends up holding cart2's
                        // scene, and the grab loop replaces it when a grab starts.
                        if (!loaddict)
                        {
                            LoadDict("anim@heists@ornate_bank@grab_cash");

                            scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart1.Position.X, cart1.Position.Y, cart1.Position.Z, 0.0f, 0.0f, cart1.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart1, scenegrabbing02, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -4f, 1);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02, cart1phase);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.0f);
                            Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart1);

                            scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart2.Position.X, cart2.Position.Y, cart2.Position.Z, 0.0f, 0.0f, cart2.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart2, scenegrabbing02, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -4f, 1);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02, cart2phase);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.0f);
                            Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart2);
                            loaddict = true;

                        }

                        if (!FirstCart)
                        {

                            // Each trolley's prompt shows within 1.2 m of its spawn point until
                            // that trolley has been started.
                            if (Game.Player.Character.Position.DistanceTo(cart1Pos) < 1.2f)
                            {
                                DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to begin grabbing the " + valuable);

                                var controllerButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.VehicleExit);
                                var keyboardButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.Context);

                                if (controllerButtonPressed || keyboardButtonPressed)
                                {

                                    cart1.CurrentBlip.Remove();

                                    Game.Player.WantedLevel = 0;

                                    // The worn bag is hidden and a separate bag prop is spawned
                                    // for the grab animation. AddDuffel restores the worn bag when
                                    // the exit finishes.
                                    DelDuffel();

                                    // The grab loop reads startingphase, so it must hold the phase
                                    // of the trolley just picked before grabbingscene is set to 0.
                                    startingphase = cart1phase;

                                    string bag = "hei_p_m_bag_var22_arm_s";
                                    Model baggd = new Model(bag);
                                    baggd.Request(250);

                                    if (baggd.IsInCdImage && baggd.IsValid)
                                    {
                                        while (!baggd.IsLoaded) Script.Wait(50);

                                    }
                                    bagProp = World.CreateProp(baggd, Game.Player.Character.Position, false, false);

                                    bagProp.FreezePosition = true;
                                    bagProp.HasCollision = false;
                                    bagProp.IsInvincible = true;

                                    baggd.MarkAsNoLongerNeeded();

                                    // cart tells the grab loop which trolley to anchor its scenes
                                    // on, and grabbingscene 0 starts the intro on the next part of
                                    // this tick.
                                    cart = cart1;

                                    cashgrabbingactive = true;

                                    grabbingscene = 0;

                                    FirstCart = true;
                                }
                            }

                        }
                        if (!SecondCart)
                        {

                            if (Game.Player.Character.Position.DistanceTo(cart2Pos) < 1.2f)
                            {
                                DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to begin grabbing the " + valuable);

                                var controllerButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.VehicleExit);
                                var keyboardButtonPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.Context);

                                if (controllerButtonPressed || keyboardButtonPressed)
                                {

                                    cart2.CurrentBlip.Remove();

                                    Game.Player.WantedLevel = 0;

                                    DelDuffel();

                                    startingphase = cart2phase;

                                    string bag = "hei_p_m_bag_var22_arm_s";
                                    Model baggd = new Model(bag);
                                    baggd.Request(250);

                                    if (baggd.IsInCdImage && baggd.IsValid)
                                    {
                                        while (!baggd.IsLoaded) Script.Wait(50);

                                    }
                                    bagProp = World.CreateProp(baggd, Game.Player.Character.Position, false, false);
                                    bagProp.FreezePosition = true;
                                    bagProp.HasCollision = false;
                                    bagProp.IsInvincible = true;

                                    baggd.MarkAsNoLongerNeeded();

                                    cart = cart2;

                                    cashgrabbingactive = true;

                                    grabbingscene = 0;



                                    SecondCart = true;
                                }
                            }

                        }
                        // The stage moves to 80 as soon as the second grab starts; the grab loop
                        // keeps running on its own flags until that trolley is empty.
                        if (FirstCart && SecondCart)
                        {
                            RobberyIndex = 80;
                        }





                        break;


                    case 80:

                        GTA.UI.ShowSubtitle("Leave the bank.");

                        // Leaving by the entrance swaps the fake stars for a real wanted level of
                        // the configured size.
                        if (Game.Player.Character.Position.DistanceTo(new Vector3(-112.5949f, 6460.961f, 31.4641f)) < 5f)
                        {

                            Game.Player.WantedLevel = wantedlevel;
                            Function.Call(Hash.SET_FAKE_WANTED_LEVEL, 0);

                            GTA.UI.ShowSubtitle("Lose the cops.", 10000);

                            RobberyIndex = 90;
                        }


                        break;
                    case 90:



                        // Death ends the heist with nothing paid. Reaching zero wanted level while
                        // alive credits the whole take and plays a success sound.
                        if (Game.Player.Character.IsDead)
                        {
                            GTA.UI.Notify("Heist Failed");
                            take = 0;
                            RobberyIndex = 100;
                        }
                        else if (Game.Player.WantedLevel == 0)
                        {
                            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                            Game.Player.Money += take;
                            take = 0;
                            RobberyIndex = 100;
                        }




                        break;
                    case 100:

                        // Deletes the peds and props spawned in setup and stage 50. The keycard
                        // was already deleted on pickup. VaultDoor is a prop found in the world
                        // and is not deleted; the next setup turns it back to 45.
                        teller1.Delete();
                        teller1.MarkAsNoLongerNeeded();

                        teller2.Delete();
                        teller2.MarkAsNoLongerNeeded();

                        Hostage1.Delete();
                        Hostage1.MarkAsNoLongerNeeded();

                        Hostage2.Delete();
                        Hostage2.MarkAsNoLongerNeeded();

                        Hostage3.Delete();
                        Hostage3.MarkAsNoLongerNeeded();

                        cabinet.Delete();
                        cabinet.MarkAsNoLongerNeeded();

                        _keypad.Delete();
                        _keypad.MarkAsNoLongerNeeded();

                        cart1.Delete();
                        cart1.MarkAsNoLongerNeeded();

                        cart2.Delete();
                        cart2.MarkAsNoLongerNeeded();

                        DelDuffel();

                        // Resetting these lets the next run reuse the same fields. Index1, Index2
                        // and RobberyIndex at -1 with active false brings back the start prompt.
                        FirstCart = false;
                        SecondCart = false;

                        Hostage1 = null;
                        Hostage2 = null;
                        Hostage3 = null;
                        loaddict = false;
                        startcower = false;
                        Index1 = -1;
                        Index2 = -1;
                        RobberyIndex = -1;
                        active = false;



                        break;
                }
            }




            //Loops while the cash grab is active.
            if (cashgrabbingactive)
            {




                // Presses count only while idle between grabs or while grabbing, so the intro and
                // exit animations cannot be sped up.
                if (grabbingscene == 10 || grabbingscene == 20)
                {
                    if (Game.CurrentInputMode == InputMode.GamePad)
                    {
                        DisplayHelpTextThisFrame("Repeatedly tap ~INPUT_FRONTEND_ACCEPT~ to quickly grab the " + valuable);
                    }
                    if (Game.CurrentInputMode == InputMode.MouseAndKeyboard)
                    {
                        DisplayHelpTextThisFrame("Repeatedly tap ~INPUT_CURSOR_ACCEPT~ to quickly grab the " + valuable);
                    }



                    // Either accept control counts. The first press of a batch sets grabbingreset
                    // so case 20 builds the grab scenes, and noresets then blocks that flag until
                    // the batch drains.
                    if (Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.CursorAccept) || Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 2, (int)GTA.Control.FrontendAccept))
                    {
                        if(grabbingreset == false && noresets == false)
                        {
                            grabbingreset = true;
                        }





                        // The rate rises with the number of queued grabs: one press gives 0.85,
                        // two 1.05, three 1.20 and four 1.42. A fifth press matches no branch and
                        // changes nothing. The fourth press leaves grabbingscene alone because
                        // earlier presses already set it to 20.
                        if (Multiply == 0)
                        {
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.85f);
                            Multiply++;
                            grabbingscene = 20;
                        }
                        else if (Multiply == 1)
                        {
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.05f);
                            Multiply++;
                            grabbingscene = 20;
                        }
                        else if (Multiply == 2)
                        {
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.20f);
                            Multiply++;
                            grabbingscene = 20;
                        }
                        else if (Multiply == 3)
                        {
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.42f);
                            Multiply++;

                        }




                    }
                }



                switch (grabbingscene)
                {
                    // The intro creates scenegrabbing01 with the player's intro clip and the bag's
                    // bag_intro clip, and a fresh scenegrabbing02 at the trolley. While the intro
                    // plays, the stage waits for phase 0.99 and then goes to idle. Radar is hidden
                    // and the player unarmed for the whole session.
                    case 0:

                        // Intro
                        Function.Call(Hash.DISPLAY_RADAR, false);
                        Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);

                        if (!Function.Call<bool>(Hash.IS_SYNCHRONIZED_SCENE_RUNNING, scenegrabbing01))
                        {
                            scenegrabbing01 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z, 0.0f, 0.0f, cart.Rotation.Z, 2, true, false, 1.0f, 0.0f, 1.0f);
                            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, bagProp))
                            {
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scenegrabbing01, "bag_intro", LoadDict("anim@heists@ornate_bank@grab_cash"), 1.0f, -1.0f, 0, 1148846080);
                                Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, bagProp);
                            }
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, scenegrabbing01, LoadDict("anim@heists@ornate_bank@grab_cash"), "intro", 1.5f, -1.0f, 13, 16, 1.5f, 0);
                            scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z, 0.0f, 0.0f, cart.Rotation.Z, 2, true, false, 1.0f, 1.0f, 0.0f);
                            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, cart))
                            {
                            }
                        }
                        else if (Function.Call<bool>(Hash.IS_SYNCHRONIZED_SCENE_RUNNING, scenegrabbing01))
                        {
                            if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing01) >= 0.99f)
                            {
                                grabbingscene = 10;
                            }
                        }
                        break;
                    case 10:
                        // Idle
                        if (!Function.Call<bool>(Hash.IS_SYNCHRONIZED_SCENE_RUNNING, scenegrabbing01))
                        {
                            // With no grab queued and no scene running on scenegrabbing01, the
                            // trolley scene is rebuilt frozen at scenephase, and the player and
                            // bag are put into the grab_idle pose.
                            if (Multiply == 0)
                            {
                                scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z, 0.0f, 0.0f, cart.Rotation.Z, 2, true, false, 1.0f, 1.0f, 0.0f);
                                if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, cart))
                                {
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart, scenegrabbing02, "cart_cash_dissapear", "anim@heists@ornate_bank@grab_cash", 1000f, -4f, 1);
                                    Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02, scenephase);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.0f);
                                }
                                scenegrabbing01 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z, 0.0f, 0.0f, cart.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                                if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, bagProp))
                                {
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scenegrabbing01, "bag_grab_idle", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, 1.0f, 0, 1148846080);
                                    Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, bagProp);
                                }
                                Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, scenegrabbing01, LoadDict("anim@heists@ornate_bank@grab_cash"), "grab_idle", 2.0f, 1.0f, 13, 16, 1148846080, 0);
                            }
                        }
                        // Any queued grab sends the loop back to grabbing. With none queued, a
                        // trolley scene at phase exactly 1 means the emptying animation has
                        // finished and the exit starts.
                        if (Multiply > 0)
                        {
                            grabbingscene = 20;
                        }
                        else
                        {
                            if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02) == 1)
                            {
                                grabbingscene = 30;
                            }
                        }

                        break;

                    // For a new batch, a fresh scenegrabbing02 plays the player's grab clip, the
                    // bag clip and the trolley's emptying clip together at rate 0.89, from
                    // scenephase. A hidden pile prop is attached to the left hand. On the first
                    // batch of a session, scenephase is first set to startingphase so the trolley
                    // continues from its spawned pose.
                    case 20:
                        //Multipress

                        if (grabbingreset)
                        {
                            noresets = true;

                            scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z, 0.0f, 0.0f, cart.Rotation.Z, 2, true, false, 1.0f, 1.0f, 0.0f);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.89f);
                            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, bagProp))
                            {
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scenegrabbing02, "bag_grab", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, 1.0f, 0, 1148846080);
                                if (firsttime1)
                                {
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing01, startingphase);
                                    scenephase = startingphase;
                                    firsttime1 = false;
                                }
                                Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, bagProp);
                            }
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, scenegrabbing02, LoadDict("anim@heists@ornate_bank@grab_cash"), "grab", 4f, 1.0f, 13, 16, 1148846080, 0);
                            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, cart))
                            {
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02, scenephase);
                                Model newcash = grabProp;
                                // The pile model request waits up to 10000 ms, and this branch has
                                // no load loop.
                                newcash.Request(10000);

                                cashProp = World.CreateProp(newcash, Game.Player.Character.Position, false, false);
                                cashProp.FreezePosition = true;
                                cashProp.HasCollision = false;
                                cashProp.IsInvincible = true;
                                cashProp.IsVisible = false;
                                newcash.MarkAsNoLongerNeeded();

                                Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, cashProp, Game.Player.Character, Game.Player.Character.GetBoneIndex(Bone.PH_L_Hand), 0f, 0f, 0f, 0f, 0f, 0f, 0, 0, 0, 0, 2, 1);
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart, scenegrabbing02, "cart_cash_dissapear", "anim@heists@ornate_bank@grab_cash", 1000f, -4f, 1);
                                if (firsttime2)
                                {
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing01, startingphase);
                                    firsttime2 = false;
                                }
                                Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, cart);
                                grabbingreset = false;
                            }
                        }
                        else
                        {
                            //Cash Pickup Phase
                            if (Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@heists@ornate_bank@grab_cash", "grab", 3))
                            { // Loads in cash after an anim flag is hit.
                                // When the clip's CASH_APPEAR event fires, the hidden pile in the
                                // hand is made visible.
                                if (Function.Call<bool>(Hash.HAS_ANIM_EVENT_FIRED, Game.Player.Character, Function.Call<int>(Hash.GET_HASH_KEY, "CASH_APPEAR")))
                                {
                                    phase += 0.01007371f;
                                    if (!cashProp.IsVisible)
                                    {
                                        cashProp.IsVisible = true;
                                    }

                                }
                            }

                            // Each RELEASE_CASH_DESTROY event is one finished grab, and it adds
                            // pilevalue to take. With the default cash value of 55500, three grabs
                            // in a batch add 166500 and a single gold grab adds 90500.
                            if (Function.Call<bool>(Hash.HAS_ANIM_EVENT_FIRED, Game.Player.Character, Function.Call<int>(Hash.GET_HASH_KEY, "RELEASE_CASH_DESTROY")))
                            {
                                Multiply--;
                                triggerreset = true;
                                take += (pilevalue);
                                Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "HUD_FRONTEND_CUSTOM_SOUNDSET", 1);
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ROBBERY_MONEY_TOTAL", "HUD_FRONTEND_CUSTOM_SOUNDSET", 1);



                                if (triggerreset)
                                {

                                    // When the last queued grab finishes, the pile is deleted and
                                    // the trolley's phase is saved in scenephase with its rate set
                                    // to 0. Going back to idle then lets case 10 decide between
                                    // another batch and the exit. For example, a trolley started
                                    // at 0.4768 stays between batches at whatever phase the last
                                    // grab reached.
                                    if (Multiply == 0)
                                    {
                                        cashProp.Delete();
                                        cashProp.MarkAsNoLongerNeeded();
                                        scenephase = Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02); // next phase
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0f);
                                        grabbingscene = 10;
                                        triggerreset = false;
                                        noresets = false;
                                    }
                                    else if (Multiply == 1)
                                    {
                                        if (cashProp.IsVisible)
                                        {
                                            cashProp.IsVisible = false;
                                        }

                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.85f);
                                        triggerreset = false;
                                        grabbingscene = 10;
                                    }
                                    else if (Multiply == 2)
                                    {
                                        if (cashProp.IsVisible)
                                        {
                                            cashProp.IsVisible = false;
                                        }

                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.05f);
                                        triggerreset = false;
                                        grabbingscene = 10;
                                    }
                                    else if (Multiply == 3)
                                    {
                                        if (cashProp.IsVisible)
                                        {
                                            cashProp.IsVisible = false;
                                        }

                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.20f);
                                        triggerreset = false;
                                        grabbingscene = 10;
                                    }
                                    else if (Multiply == 4)
                                    {
                                        if (cashProp.IsVisible)
                                        {
                                            cashProp.IsVisible = false;
                                        }

                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.42f);
                                        triggerreset = false;
                                        grabbingscene = 10;
                                    }
                                }
                            }
                        }

                        break;

                    // The exit clip plays for the player and bag in a new scenegrabbing02. The
                    // trolley is held at scenephase in a new scenegrabbing01 with rate 0 so it
                    // keeps its emptied look.
                    case 30:
                        scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z, 0.0f, 0.0f, cart.Rotation.Z, 2, true, false, 1.0f, 1.0f, 0.0f);
                       
                       Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scenegrabbing02, "bag_exit", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000f, -1000f, 0, 1148846080);
                        Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, bagProp);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, scenegrabbing02, LoadDict("anim@heists@ornate_bank@grab_cash"), "exit", 4f, -4f, 13, 16, 1148846080, 0);
                        scenegrabbing01 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z, 0.0f, 0.0f, cart.Rotation.Z, 2, false, true, 1.0f, 0.0f, 1.0f);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart, scenegrabbing01, "cart_cash_dissapear", "anim@heists@ornate_bank@grab_cash", 1000f, -4f, 1);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing01, scenephase);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing01, 0.0f);
                        grabbingscene = 40;
                        break;
                    case 40:
                        // Once the exit is 99% done, the bag prop, player tasks and both scenes
                        // are released and every grab counter goes back to its start value. Radar
                        // returns and the worn bag is restored, so the other trolley can be
                        // grabbed from a clean state.
                        if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02) >= 0.99f)
                        {
                            bagProp.Delete();
                            bagProp.MarkAsNoLongerNeeded();
                            Game.Player.Character.Task.ClearAll();
                            Function.Call(Hash.STOP_SYNCHRONIZED_ENTITY_ANIM, cart, scenegrabbing01);
                            Function.Call(Hash.DISPOSE_SYNCHRONIZED_SCENE, scenegrabbing01);
                            Function.Call(Hash.DISPOSE_SYNCHRONIZED_SCENE, scenegrabbing02);
                            grabbingreset = false;
                            Multiply = 0;
                            noresets = false;
                            scenephase = 0f;
                            scenerate = 1f;
                            grabbingscenephase = 0f;
                            firsttime1 = true;
                            firsttime2 = true;
                            firsttime3 = true;
                            grabbingscene = -1;
                            cashgrabbingactive = false;
                            triggerreset = false;
                            grabbingscene = -1;
                            Function.Call(Hash.DISPLAY_RADAR, true);
                            AddDuffel();

                        }



                        break;
                }



            }




        }








        void onKeyDown(object sender, KeyEventArgs e)
        {



        }


        /// <summary>
        /// The prompt is drawn only for the current frame, so callers repeat it every tick while
        /// their condition holds.
        /// </summary>
        void DisplayHelpTextThisFrame(string text)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, 0, 1, -1);

        }

        /// <summary>
        /// The texture dictionary is requested on every call and drawn only once it reports loaded,
        /// so the first frames of the take panel can be blank.
        /// </summary>
        void drawSprite2(string textureDict, string textureName, float screenX, float screenY, float width, float height)
        {
            Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, textureDict, 0);

            if (Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, textureDict))
            {
                Function.Call(Hash.DRAW_SPRITE, textureDict, textureName, screenX, screenY, width, height, 0f, 255, 255, 255, 200, 0);
            }
        }
        /// <summary>
        /// Draws a white or coloured text line at screen coordinates. Colour and scale must be set
        /// between the begin and end calls to take effect.
        /// </summary>
        void drawText(string text, float x, float y, float scale, int r, int g, int b)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.SET_TEXT_COLOUR, r, g, b, 255);
            Function.Call(Hash.SET_TEXT_SCALE, 0.0f, scale);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0.1);
        }
        /// <summary>
        /// Builds the take display from a game text label with the amount added as integer
        /// components, coloured and scaled like drawText.
        /// </summary>
        void drawNumber(int moneh, float x, float y, float scale, int r, int g, int b)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "ESDOLLA");
            Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, moneh);
            Function.Call(Hash.ADD_TEXT_COMPONENT_FORMATTED_INTEGER, moneh, 1);
            Function.Call(Hash.SET_TEXT_COLOUR, r, g, b, 255);
            Function.Call(Hash.SET_TEXT_SCALE, 0.0f, scale);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0.1);
        }

        /// <summary>
        /// Requests the dictionary and yields each tick until it is loaded, then returns the name
        /// so callers can use it inline as a native argument. It has no timeout, so a name that
        /// never loads stalls the script here.
        /// </summary>
        private static string LoadDict(string dict)
        {
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, dict))
            {
                Function.Call(Hash.REQUEST_ANIM_DICT, dict);
                Script.Yield();
            }
            return dict;
        }

        /// <summary>
        /// Sets a component variation on the five listed player models: component 9 to drawable 1
        /// for the three story characters, and component 5 to drawable 45 for the two freemode
        /// models. Any other model is left unchanged.
        /// </summary>
        void AddDuffel()
        {
            if (Game.Player.Character.Model == PedHash.Michael)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 9, 1, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.Franklin)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 9, 1, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.Trevor)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 9, 1, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.FreemodeMale01)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 5, 45, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.FreemodeFemale01)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 5, 45, 0, 2);
            }
        }
        /// <summary>
        /// Sets the same component that AddDuffel sets back to drawable 0 for each listed model;
        /// other models are untouched.
        /// </summary>
        void DelDuffel()
        {
            if (Game.Player.Character.Model == PedHash.Michael)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 9, 0, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.Franklin)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 9, 0, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.Trevor)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 9, 0, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.FreemodeMale01)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 5, 0, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.FreemodeFemale01)
            {
                Ped p = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, p, 5, 0, 0, 2);
            }
        }
    }
}
