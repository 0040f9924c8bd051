/*
 * Lights up a visual change marker whenever any of several bound properties differs from its
 * original value. The constructor subscribes to each binder's change event, and every event
 * rescans all binders and calls exactly one of the two abstract hooks. The constructor does not
 * call the hooks, so a derived class that wants an initial state must call SetHighlightState
 * itself.
 */
using System;

namespace PriviNex.PropertyBinder
{
    public abstract class BoundControlChangeHighlighter
    {
        private readonly IPropertyBinder[] _boundControls;

        protected BoundControlChangeHighlighter(params IPropertyBinder[] boundControls)
        {
            _boundControls = boundControls;

            foreach (var boundControl in boundControls)
            {
                boundControl.OnValueChanged += _boundControl_EntityValueChanged;
            }
        }

        private void _boundControl_EntityValueChanged(object sender, EventArgs e)
        {
            SetHighlightState();
        }

        protected void SetHighlightState()
        {
            var state = false;

            foreach (var propertyBoundControl in _boundControls)
            {
                // The assignment keeps each binder's flag and the loop stops at the first true
                // one, so state ends true if any binder changed; an empty array leaves it false
                // and SetNonChange runs.
                if (state = propertyBoundControl.IsValueChanged)
                {
                    break;
                }
            }

            if (state)
                SetChange();
            else
                SetNonChange();
        }

        protected abstract void SetNonChange();
        protected abstract void SetChange();
    }
}
