/*
 * Editor contract that confirms a user close and raises save and cancel events.
 */
using System;

namespace PriviNex.WinformExtensions
{
    public interface IEditor
    {
        bool ConfirmUserClose();

        event EventHandler OnSave;
        event EventHandler OnCancel;
    }
}
