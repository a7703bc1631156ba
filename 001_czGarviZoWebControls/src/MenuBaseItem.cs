using System.ComponentModel.Design;
using System.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;


namespace cz.GarviZo.WebControls {
    /// <summary>
    /// Define control for each menu item.
    /// </summary>
    public class MenuBaseItem : IStateManager {

        // Fields
        private bool _enabled = true;
        private bool _enabledChanged = false;
        private bool _trackingViewState = false;   // Indicates whether state tracking is enabled.

        #region Properties
        //******************************************************************************
        /// <summary>
        /// Control is enabled or not.
        /// </summary>
        public bool Enabled {
            get { return _enabled; }
            set {
                // Assigning the current value leaves the changed flag untouched.
                if (_enabled != value) {
                    _enabled = value;
                    // Values set before tracking starts (e.g. from markup) count as initial state
                    // and are not marked for saving.
                    if (IsTrackingViewState()) _enabledChanged = true;
                }
            }
        }
          
        #endregion
        #region Methods

        //******************************************************************************
        bool IStateManager.IsTrackingViewState {
            get { return this.IsTrackingViewState(); }
        }
        void IStateManager.LoadViewState(object state) {
            this.LoadViewState(state);
        }
        object IStateManager.SaveViewState() {
            return this.SaveViewState();
        }
        void IStateManager.TrackViewState() {
            _trackingViewState = true;
        }

        //******************************************************************************
        private bool IsTrackingViewState() {
            return _trackingViewState;
        }

        //******************************************************************************
        protected virtual object SaveViewState() {
            // Only a change made while tracking, or a value restored from view state, is saved;
            // otherwise null is returned, so an unchanged item adds nothing to the view state.
            if (_enabledChanged) return _enabled;
                                 else return null;
        }
        protected virtual void LoadViewState(object state) {
            if (state == null) return;

            // State must be the bool returned by SaveViewState; any other type makes the cast
            // throw.
            _enabled = (bool)state;
            _enabledChanged = true;
        }
        #endregion
    }

}
