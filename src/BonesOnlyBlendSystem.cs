/*
 * A lipsync blend system that marks itself ready whenever a variable changes.
 */
using RogoDigital.Lipsync;

public class BonesOnlyBlendSystem : BlendSystem
{
    public override void OnVariableChanged()
    {
        isReady = true;
    }
}
