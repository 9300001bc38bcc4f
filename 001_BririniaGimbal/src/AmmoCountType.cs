namespace Bririnia.Gimbal
{
    /// <summary>
    /// A gun whose AmmoType is Unspecified draws on no ammo count.
    /// </summary>
    public static class AmmoCountType
    {
        public const AmmoType Unspecified = AmmoType.None;
    }
}
