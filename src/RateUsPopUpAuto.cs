namespace JALTARIO
{
    /// <summary>
    /// The rate prompt of the map. Once its rate button was used it does not come back.
    /// </summary>
    public class RateUsPopUpAuto : BasePopUp
    {
        public void OnRateClick()
        {
            UnlockManager.instance.SetRateused();
            Close();
        }
    }
}
