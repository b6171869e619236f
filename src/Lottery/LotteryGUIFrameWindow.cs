/*
 * Window that makes the lottery manager open its welcome tab whenever it is shown.
 */
using UnityEngine;

namespace Lottery
{
    class LotteryGUIFrameWindow : GUIFrameWindow
    {
        public LotteryManager LotteryManager;

        public override void Show()
        {
            base.Show();
            LotteryManager.OpenLotteryWelcomeTab();
        }
        
    }
}
