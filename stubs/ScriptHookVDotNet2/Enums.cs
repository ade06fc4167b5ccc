// Stand-in for ScriptHookVDotNet's enums: only the members Main.cs and the host use. PedHash holds the models' joaat hashes.
namespace GTA
{
    public enum BlipSprite
    {
        DollarSign
    }

    public enum BlipColor
    {
        Green,
        Blue,
        Yellow
    }

    public enum PedHash : uint
    {
        Michael = 225514697,
        Franklin = 2602752943,
        Trevor = 2608926626,
        FreemodeMale01 = 1885233650,
        FreemodeFemale01 = 2627665880
    }

    public enum WeaponHash
    {
        Unarmed
    }

    public enum Bone
    {
        PH_L_Hand
    }

    public enum Control
    {
        Context,
        VehicleExit,
        CursorAccept,
        FrontendAccept
    }

    public enum InputMode
    {
        MouseAndKeyboard,
        GamePad
    }
}
