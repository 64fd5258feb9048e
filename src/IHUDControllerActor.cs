/// <summary>
/// The battle state that takes the six HUD controller buttons: HUDGamepadButton hands each press,
/// touch or gamepad, to the actor the active state set (attack, dodge, skill, musou awake, and the
/// swaps to party slots 1 and 2).
/// </summary>
public interface IHUDControllerActor
{
    void OnHCButton1();
    void OnHCButton2();
    void OnHCButton3();
    void OnHCButton4();
    void OnHCButton5();
    void OnHCButton6();
}
