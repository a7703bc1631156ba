namespace cz.GarviZo.Interfaces.Sonet
{
    using cz.GarviZo.Interfaces.Core;
    using cz.GarviZo.Interfaces.Core.Forms;

    /// <summary>
    /// View of the Sonet module: the terminal's icon and its count of sent payments.
    /// </summary>
    internal class SonetContainer : ModuleContainer
    {
        public SonetContainer(IModule module)
            : base(module, SonetRes.Icon, null)
        {
        }

        public void CountText(string text)
        {
            _countText.Text = text;
        }
    }
}
