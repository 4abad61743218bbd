/*
 * After the base hide, raycast targets are turned back on, so the hidden graphics still catch
 * clicks.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;

namespace Assets._Scripts.Game.Ui {
    class PlayerActionsPanel : UiPanel {
        public override void Hide() {
            base.Hide();
            SetRaycastTarget(true, AllGraphic);
        }
    }
}
