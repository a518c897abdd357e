namespace RenvaTra.LogekForUnity
{
}
