/*
 * Returns one fixed integer constant to callers inside this assembly.
 */
namespace Bririnia.Gimbal
{
    static class Fingerprint
    {
        static internal int Get() { return 1298425867; }
    }
}
