namespace VelleLia.Common.ErrorHandling
{
}
