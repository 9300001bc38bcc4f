namespace Bririnia.Gimbal
{
}
