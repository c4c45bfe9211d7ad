namespace JALTARIO
{
    /// <summary>
    /// The reward at the end of a level. Closing it goes back to the map, with an interstitial
    /// on the way.
    /// </summary>
    public class PresentPopupController : BasePopUp
    {
        protected override void OnClose()
        {
            base.OnClose();
            Loading.Create(UnlockManager.LEVEL_NAME_MAPPAGE, true);
        }
    }
}
