/* Stand-in for Windows: user32's GetSystemMetrics, which the settings panel asks for the
   monitor's size. The host has no monitor, so it answers as a 1920x1080 one does; any other
   metric is 0, as GetSystemMetrics answers for one it does not know. */
int GetSystemMetrics(int index)
{
    if (index == 0)
    {
        return 1920; /* SM_CXSCREEN */
    }
    if (index == 1)
    {
        return 1080; /* SM_CYSCREEN */
    }
    return 0;
}
