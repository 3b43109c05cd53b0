namespace Pribemex.DB.Custom
{
}
