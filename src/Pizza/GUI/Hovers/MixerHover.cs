namespace Pizza.GUI.Hovers
{
    /// <summary>
    /// Tooltip for the bowl of the dough machine: lists the ingredients in it like any container.
    /// </summary>
    public class MixerHover : ContainerHover
    {
        public void Show(PizzaDoughMachineMixerContainer mixer)
        {
            Show((Container)mixer);
        }
    }
}
