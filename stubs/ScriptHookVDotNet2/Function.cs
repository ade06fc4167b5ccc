// Stand-in for ScriptHookVDotNet's GTA.Native: the natives Main.cs calls, done on the stand-in's world; the others are accepted and do nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using GTA.Math;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        ADD_TEXT_COMPONENT_FORMATTED_INTEGER,
        ADD_TEXT_COMPONENT_INTEGER,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        ATTACH_ENTITY_TO_ENTITY,
        BEGIN_TEXT_COMMAND_DISPLAY_HELP,
        BEGIN_TEXT_COMMAND_DISPLAY_TEXT,
        CLEAR_SEQUENCE_TASK,
        CLOSE_SEQUENCE_TASK,
        CREATE_SYNCHRONIZED_SCENE,
        DISPLAY_RADAR,
        DISPOSE_SYNCHRONIZED_SCENE,
        DOES_ENTITY_EXIST,
        DRAW_SPRITE,
        END_TEXT_COMMAND_DISPLAY_HELP,
        END_TEXT_COMMAND_DISPLAY_TEXT,
        FORCE_ENTITY_AI_AND_ANIMATION_UPDATE,
        GET_HASH_KEY,
        GET_RANDOM_INT_IN_RANGE,
        GET_SYNCHRONIZED_SCENE_PHASE,
        GIVE_WEAPON_TO_PED,
        HAS_ANIM_DICT_LOADED,
        HAS_ANIM_EVENT_FIRED,
        HAS_STREAMED_TEXTURE_DICT_LOADED,
        IS_CONTROL_JUST_PRESSED,
        IS_DISABLED_CONTROL_JUST_PRESSED,
        IS_DISABLED_CONTROL_PRESSED,
        IS_DLC_PRESENT,
        IS_ENTITY_PLAYING_ANIM,
        IS_PLAYER_TARGETTING_ENTITY,
        IS_SYNCHRONIZED_SCENE_RUNNING,
        OPEN_SEQUENCE_TASK,
        PLAY_SOUND_FROM_COORD,
        PLAY_SOUND_FRONTEND,
        PLAY_SYNCHRONIZED_ENTITY_ANIM,
        REQUEST_AMBIENT_AUDIO_BANK,
        REQUEST_ANIM_DICT,
        REQUEST_SCRIPT_AUDIO_BANK,
        REQUEST_STREAMED_TEXTURE_DICT,
        SET_ENTITY_CAN_BE_DAMAGED,
        SET_FAKE_WANTED_LEVEL,
        SET_PED_CAN_BE_TARGETTED,
        SET_PED_CAN_EVASIVE_DIVE,
        SET_PED_CAN_RAGDOLL,
        SET_PED_CAN_RAGDOLL_FROM_PLAYER_IMPACT,
        SET_PED_COMPONENT_VARIATION,
        SET_PED_CONFIG_FLAG,
        SET_PED_RESET_FLAG,
        SET_SEQUENCE_TO_REPEAT,
        SET_SYNCHRONIZED_SCENE_PHASE,
        SET_SYNCHRONIZED_SCENE_RATE,
        SET_TEXT_COLOUR,
        SET_TEXT_SCALE,
        STOP_SYNCHRONIZED_ENTITY_ANIM,
        TASK_GO_STRAIGHT_TO_COORD,
        TASK_PERFORM_SEQUENCE,
        TASK_PLAY_ANIM,
        TASK_START_SCENARIO_AT_POSITION,
        TASK_SYNCHRONIZED_SCENE
    }

    public class InputArgument
    {
        internal readonly object value;

        private InputArgument(object value)
        {
            this.value = value;
        }

        public static implicit operator InputArgument(int value)
        {
            return new InputArgument(value);
        }

        public static implicit operator InputArgument(float value)
        {
            return new InputArgument(value);
        }

        public static implicit operator InputArgument(double value)
        {
            return new InputArgument(value);
        }

        public static implicit operator InputArgument(bool value)
        {
            return new InputArgument(value);
        }

        public static implicit operator InputArgument(string value)
        {
            return new InputArgument(value);
        }

        public static implicit operator InputArgument(Entity value)
        {
            return new InputArgument(value);
        }

        public static implicit operator InputArgument(Player value)
        {
            return new InputArgument(value);
        }

        public static unsafe implicit operator InputArgument(int* value)
        {
            return new InputArgument(new IntPtr(value));
        }
    }

    public static class Function
    {
        private static List<Step> sequence;
        private static string label;
        private static List<string> components = new List<string>();

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Native(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = Native(hash, arguments);
            return result == null ? default(T) : (T)result;
        }

        private static unsafe object Native(Hash hash, InputArgument[] a)
        {
            switch (hash)
            {
                case Hash.GET_HASH_KEY:
                    return World.Joaat(Text(a[0]));
                case Hash.GET_RANDOM_INT_IN_RANGE:
                    return World.random.Next(Int(a[0]), Int(a[1]));
                case Hash.IS_DLC_PRESENT:
                    return World.dlcs.Contains(Int(a[0]));
                case Hash.IS_DISABLED_CONTROL_PRESSED:
                case Hash.IS_DISABLED_CONTROL_JUST_PRESSED:
                case Hash.IS_CONTROL_JUST_PRESSED:
                    // The control group is ignored, and pressed, just pressed and disabled all
                    // read the same set, which the host fills for one frame.
                    return World.pressed.Contains((Control)Int(a[1]));
                case Hash.IS_PLAYER_TARGETTING_ENTITY:
                    return World.target != null && World.target == a[1].value;
                case Hash.HAS_ANIM_EVENT_FIRED:
                    // Fires only for the player's ped, and only in the frame the host raised it.
                    return a[0].value == Game.Player.Character && World.animEvents.Contains(Int(a[1]));
                case Hash.DOES_ENTITY_EXIST:
                    return World.entities.Contains(a[0].value as Entity);
                case Hash.IS_ENTITY_PLAYING_ANIM:
                    return ((Entity)a[0].value).IsPlaying(Text(a[1]), Text(a[2]));
                case Hash.SET_PED_COMPONENT_VARIATION:
                    ((Ped)a[0].value).variations[Int(a[1])] = Int(a[2]);
                    return null;

                case Hash.REQUEST_ANIM_DICT:
                case Hash.REQUEST_STREAMED_TEXTURE_DICT:
                    World.dicts.Add(Text(a[0]));
                    return null;
                case Hash.HAS_ANIM_DICT_LOADED:
                case Hash.HAS_STREAMED_TEXTURE_DICT_LOADED:
                    return World.dicts.Contains(Text(a[0]));

                case Hash.CREATE_SYNCHRONIZED_SCENE:
                    // The scene's position and rotation are ignored; it starts at phase 0 and rate
                    // 1 under the next id, which is 1 after a reset.
                    World.scenes[++World.lastScene] = new Scene();
                    return World.lastScene;
                case Hash.SET_SYNCHRONIZED_SCENE_PHASE:
                    Scene(a[0]).phase = Float(a[1]);
                    return null;
                case Hash.GET_SYNCHRONIZED_SCENE_PHASE:
                    return Scene(a[0]).phase;
                case Hash.SET_SYNCHRONIZED_SCENE_RATE:
                    Scene(a[0]).rate = Float(a[1]);
                    return null;
                case Hash.IS_SYNCHRONIZED_SCENE_RUNNING:
                    return World.scenes.ContainsKey(Int(a[0])) && Scene(a[0]).phase < 1f;
                case Hash.DISPOSE_SYNCHRONIZED_SCENE:
                    World.scenes.Remove(Int(a[0]));
                    return null;
                case Hash.TASK_SYNCHRONIZED_SCENE:
                    Join((Entity)a[0].value, Int(a[1]), Text(a[2]), Text(a[3]));
                    return null;
                case Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM:
                    Join((Entity)a[0].value, Int(a[1]), Text(a[3]), Text(a[2]));
                    return null;

                case Hash.OPEN_SEQUENCE_TASK:
                    sequence = new List<Step>();
                    World.sequences[++World.lastSequence] = sequence;
                    *(int*)(IntPtr)a[0].value = World.lastSequence;
                    return null;
                case Hash.TASK_PLAY_ANIM:
                    // The ped argument is ignored and the step only goes into the open sequence,
                    // so the game's direct task outside a sequence is not carried out; only bit 1
                    // of the flags makes it loop.
                    sequence.Add(new Step { dict = Text(a[1]), clip = Text(a[2]), loop = (Int(a[6]) & 1) != 0 });
                    return null;
                case Hash.TASK_GO_STRAIGHT_TO_COORD:
                    // Speed and timeout are ignored, the goal is raised by 1, and the ped walks at
                    // a fixed 0.025 per frame.
                    sequence.Add(new Step { goal = new Vector3(Float(a[1]), Float(a[2]), Float(a[3]) + 1f) });
                    return null;
                case Hash.CLOSE_SEQUENCE_TASK:
                    sequence = null;
                    return null;
                case Hash.TASK_PERFORM_SEQUENCE:
                    ((Ped)a[0].value).steps = new List<Step>(World.sequences[Int(a[1])]);
                    return null;
                case Hash.CLEAR_SEQUENCE_TASK:
                    int* id = (int*)(IntPtr)a[0].value;
                    World.sequences.Remove(*id);
                    *id = 0;
                    return null;

                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP:
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT:
                    label = Text(a[0]);
                    components.Clear();
                    return null;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    components.Add(Text(a[0]));
                    return null;
                case Hash.ADD_TEXT_COMPONENT_INTEGER:
                    components.Add(Int(a[0]).ToString(CultureInfo.InvariantCulture));
                    return null;
                case Hash.ADD_TEXT_COMPONENT_FORMATTED_INTEGER:
                    components.Add(Int(a[0]).ToString(Int(a[1]) != 0 ? "N0" : "D", CultureInfo.InvariantCulture));
                    return null;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    Stage.help = Composed();
                    return null;
                case Hash.END_TEXT_COMMAND_DISPLAY_TEXT:
                    Stage.texts.Add(Composed());
                    return null;
                case Hash.PLAY_SOUND_FRONTEND:
                case Hash.PLAY_SOUND_FROM_COORD:
                    // Sounds are only printed by name.
                    Console.WriteLine("sound: " + Text(a[1]));
                    return null;
                case Hash.SET_FAKE_WANTED_LEVEL:
                    World.fakeWantedLevel = Int(a[0]);
                    return null;
            }
            // Any other native does nothing, and Call<T> gives default(T), such as false or 0.
            return null;
        }

        private static int Int(InputArgument argument)
        {
            return Convert.ToInt32(argument.value, CultureInfo.InvariantCulture);
        }

        private static float Float(InputArgument argument)
        {
            return Convert.ToSingle(argument.value, CultureInfo.InvariantCulture);
        }

        private static string Text(InputArgument argument)
        {
            return (string)argument.value;
        }

        private static Scene Scene(InputArgument argument)
        {
            Scene scene;
            return World.scenes.TryGetValue(Int(argument), out scene) ? scene : new Scene();
        }

        private static void Join(Entity entity, int scene, string dict, string clip)
        {
            entity.scene = scene;
            entity.sceneDict = dict;
            entity.sceneClip = clip;
        }

        private static string Composed()
        {
            string text = string.Join(" ", components);
            // Only the label STRING gives the bare components. Any other label is printed by name
            // in front of them, as in "LBL 5", instead of being looked up as game text.
            return label == "STRING" ? text : label + " " + text;
        }
    }
}
