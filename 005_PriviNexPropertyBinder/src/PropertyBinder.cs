/*
 * Connects a typed property, reached through get and set delegates, to an editor. Initialize must
 * run first: it stores the delegates, subscribes to the editor and records the original value.
 * Edits in the editor go to the set delegate and raise OnValueChanged. Assigning CurrentValue
 * pushes the value to both the editor and the property.
 */
using System;

namespace PriviNex.PropertyBinder
{
    public class PropertyBinder<PropertyType> : IPropertyBinder
    {
        public PropertyType OriginalValue { get; private set; }
        public IPropertyEditor<PropertyType> Editor { get; private set; }
        private GetStringDelegate _getStringDelegate;
        private GetValueDelegate _getValueDelegate;
        private SetValueDelegate _setValueDelegate;
        /// <summary>
        /// Set while this binder itself writes Editor.BoundValue, so any change event the editor
        /// raises in response is ignored and does not write the value to the property a second
        /// time.
        /// </summary>
        private bool _suppressEditorOnBoundValueChanged;

        public PropertyType CurrentValue
        {
            get { return _getValueDelegate.Invoke(); }
            set
            {
                _suppressEditorOnBoundValueChanged = true;
                Editor.BoundValue = value;
                _setValueDelegate.Invoke(value);
                _suppressEditorOnBoundValueChanged = false;

                if (OnValueChanged != null)
                    OnValueChanged.Invoke(this, new PropertyBinderEventArgs(this));
            }
        }

        public event EventHandler<PropertyBinderEventArgs> OnValueChanged;

        public bool IsValueChanged
        {
            get
            {
                // Compares string forms, not values: a null value gives a null string, so null
                // against null is unchanged, and two values with equal strings also count as
                // unchanged.
                return OriginalValueString != CurrentValueString;
            }
        }

        public void RestoreOriginal()
        {
            // Going through the CurrentValue setter means the editor, the property and listeners
            // all receive the restored value.
            CurrentValue = OriginalValue;
        }

        public string PropertyName { get; private set; }

        public delegate string GetStringDelegate(PropertyType propType);
        public delegate PropertyType GetValueDelegate();
        public delegate void SetValueDelegate(PropertyType value);

        public virtual string OriginalValueString
        {
            get
            {
                return OriginalValue == null ? null : _getStringDelegate.Invoke(OriginalValue);
            }
        }

        public virtual string CurrentValueString
        {
            get
            {
                return CurrentValue == null ? null : _getStringDelegate.Invoke(CurrentValue);
            }
        }

        public PropertyBinder<PropertyType> Initialize(string propertyName, GetValueDelegate getValueDelegate, SetValueDelegate setValueDelegate,
            IPropertyEditor<PropertyType> editor)
        {
            // Defaults the string form to ToString; null values never reach it because both string
            // properties check for null first.
            return Initialize(propertyName, getValueDelegate, setValueDelegate, editor, p => p.ToString());
        }

        public PropertyBinder<PropertyType> Initialize(string propertyName, GetValueDelegate getValueDelegate, SetValueDelegate setValueDelegate,
            IPropertyEditor<PropertyType> editor, GetStringDelegate getStringDelegate)
        {
            Editor = editor;
            Editor.OnBoundValueChanged += Editor_OnBoundValueChanged;

            _getValueDelegate = getValueDelegate;
            _setValueDelegate = setValueDelegate;
            _getStringDelegate = getStringDelegate;

            PropertyName = propertyName;
            // Reads the current property value once, keeping it as the original and showing it in
            // the editor, whose echo is suppressed as in the CurrentValue setter.
            _suppressEditorOnBoundValueChanged = true;
            Editor.BoundValue = OriginalValue = CurrentValue;
            _suppressEditorOnBoundValueChanged = false;
            return this;
        }

        private void Editor_OnBoundValueChanged(object sender, PropertyTypeEventArgs<PropertyType> e)
        {
            if (_suppressEditorOnBoundValueChanged)
                return;

            // An edit from the editor is written to the property, then listeners such as the
            // change highlighter rescan.
            _setValueDelegate.Invoke(e.Value);

            if (OnValueChanged != null)
                OnValueChanged.Invoke(this, new PropertyBinderEventArgs(this));
        }
    }
}
