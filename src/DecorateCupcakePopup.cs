using UnityEngine;

namespace JALTARIO
{
    /// <summary>
    /// Decorating the cupcake of the DiningRoom level.
    /// </summary>
    public class DecorateCupcakePopup : BasePopUp
    {
    }
}
