/*
 * Named animation variants shared by the marcher animation code. IW_AnimationAspect passes each
 * name to Unity's Animator.Play, so it has to equal a state name in the animator controller. Heavy
 * variants such as Attack, Walk and Deploy pair with their Light counterparts through
 * IW_AnimationAspect.LightVariants, and that pairing drives separate light-effect animations.
 */
using Impeller;

namespace IroncladWar {
  public static class IW_AnimationVariants {
    /// <summary>
    /// Default is the zero value of AnimationVariant, not a named state. GetStatus reports Done for
    /// it, and a burning animation on it reports Unknown.
    /// </summary>
    public static readonly AnimationVariant Default = default(AnimationVariant);
    public static readonly AnimationVariant Walk = new AnimationVariant("Walk");
    public static readonly AnimationVariant WalkLight = new AnimationVariant("WalkLight");
    public static readonly AnimationVariant Walk2 = new AnimationVariant("Walk2");
    public static readonly AnimationVariant Walk2Light = new AnimationVariant("Walk2Light");
    public static readonly AnimationVariant Attack = new AnimationVariant("Attack");
    public static readonly AnimationVariant AttackLight = new AnimationVariant("AttackLight");
    public static readonly AnimationVariant Attack2 = new AnimationVariant("Attack2");
    /// <summary>
    /// AttackHead has no entry in LightVariants, so playing it starts no light effect.
    /// </summary>
    public static readonly AnimationVariant AttackHead = new AnimationVariant("AttackHead");
    public static readonly AnimationVariant Attack2Light = new AnimationVariant("Attack2Light");
    public static readonly AnimationVariant Recoil = new AnimationVariant("Recoil");
    public static readonly AnimationVariant Equip = new AnimationVariant("Equip");
    public static readonly AnimationVariant Unequip = new AnimationVariant("Unequip");
    /// <summary>
    /// Reload is not paired in LightVariants, so ReloadLight is never selected through that table.
    /// </summary>
    public static readonly AnimationVariant Reload = new AnimationVariant("Reload");
    public static readonly AnimationVariant ReloadLight = new AnimationVariant("ReloadLight");
    /// <summary>
    /// IW_AnimationAspect.GetStatus reports Fidget as Done regardless of playback.
    /// </summary>
    public static readonly AnimationVariant Fidget = new AnimationVariant("Fidget");
    public static readonly AnimationVariant Deploy = new AnimationVariant("Deploy");
    public static readonly AnimationVariant DeployLight = new AnimationVariant("DeployLight");
    public static readonly AnimationVariant Exit = new AnimationVariant("Exit");
    public static readonly AnimationVariant SpecialDeploy = new AnimationVariant("SpecialDeploy");
    public static readonly AnimationVariant Hit = new AnimationVariant("Hit");
    /// <summary>
    /// Playing Die on a burning marcher also plays the disintegrate sound.
    /// </summary>
    public static readonly AnimationVariant Die = new AnimationVariant("Die");
    public static readonly AnimationVariant Armored = new AnimationVariant("Armored");
    public static readonly AnimationVariant ArmoredLight = new AnimationVariant("ArmoredLight");
    public static readonly AnimationVariant IdleEmpty = new AnimationVariant("IdleEmpty");
    public static readonly AnimationVariant EscapeStart = new AnimationVariant("EscapeStart");
    public static readonly AnimationVariant EscapeLoop = new AnimationVariant("EscapeLoop");
    public static readonly AnimationVariant Ascend = new AnimationVariant("Ascend");
    public static readonly AnimationVariant AscendLight = new AnimationVariant("AscendLight");
    public static readonly AnimationVariant Descend = new AnimationVariant("Descend");
    public static readonly AnimationVariant DescendLight = new AnimationVariant("DescendLight");

    public static readonly AnimationVariant Harmonica = new AnimationVariant("Harmonica");

    /// <summary>
    /// Switch is the key looked up in the health-state table when health changes; the mapped
    /// variant becomes the marcher's base animation.
    /// </summary>
    public static readonly AnimationVariant Switch = new AnimationVariant("Switch");
  }
}
