/*
 * Shows whether any of a set of bound edit controls differs from its original value. Each
 * control's EntityValueChanged triggers a full recheck, and subclasses choose how changed and
 * unchanged states are displayed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PriviNex.WinformExtensions
{
    public abstract class BoundControlChangeHighlighter
    {
        private readonly IBoundEditControl[] _boundControls;

        /// <summary>
        /// The base constructor only subscribes. Derived classes must call SetHighlightState once
        /// their own fields are set.
        /// </summary>
        public BoundControlChangeHighlighter(params IBoundEditControl[] boundControls)
        {
            _boundControls = boundControls;

            foreach (IBoundEditControl boundControl in boundControls)
                boundControl.EntityValueChanged += _boundControl_EntityValueChanged;
        }

        private void _boundControl_EntityValueChanged(object sender, EventArgs e)
        {
            SetHighlightState();
        }

        protected void SetHighlightState()
        {
            bool change = false;

            // Stops at the first control whose strings differ under an ordinal comparison, so "5"
            // against "5.0" counts as a change. With no controls, SetNonChange is called.
            foreach (IBoundEditControl boundControl in _boundControls)
                if ((change = boundControl.OriginalValueString != boundControl.NewValueString))
                    break;

            if (change)
                SetChange();
            else
                SetNonChange();
        }

        protected abstract void SetNonChange();
        protected abstract void SetChange();
    }

    public class LabelBoundControlChangeHighlighter : BoundControlChangeHighlighter
    {
        private readonly Label _label;

        public LabelBoundControlChangeHighlighter(Label label, params IBoundEditControl[] boundControls)
            : base(boundControls)
        {
            _label = label;

            // The initial state is set here rather than in the base constructor, because SetChange
            // needs _label assigned.
            SetHighlightState();
        }

        protected override void SetChange()
        {
            _label.ForeColor = Color.Red;
        }

        protected override void SetNonChange()
        {
            _label.ForeColor = Color.Black;
        }
    }
}
