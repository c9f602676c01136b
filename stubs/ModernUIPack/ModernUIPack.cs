// Stand-in for the Modern UI Pack asset's namespace Michsky.UI.ModernUIPack, which src imports but takes nothing from.
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    /// <summary>The pack's modal window; no member is used.</summary>
    public class ModalWindowManager : MonoBehaviour
    {
    }
}
