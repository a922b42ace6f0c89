namespace ZenviVel.Plugin
{
}
