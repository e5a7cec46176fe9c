namespace PrivoRa.POCO
{
}
