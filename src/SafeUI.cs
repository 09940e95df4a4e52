/*
 * Lets worker threads read and change Windows Forms control state (combo selection, text, check
 * state, progress steps) by running each access on the thread that owns the form. Each operation
 * comes in two forms. The instance form uses the form given at construction. The static form takes
 * the form as an argument. The static form checks InvokeRequired on the form, not on the control.
 * If that is true, it calls Form.Invoke with a matching private delegate that points back to
 * itself. Invoke blocks until the UI thread has run the call, and the result comes back to the
 * caller.
 */
using System.Windows.Forms;

namespace HQ
{
  class SafeUI
  {
    /// <summary>
    /// Form whose InvokeRequired and Invoke decide where every instance call runs.
    /// </summary>
    private Form mForm;

    public SafeUI(Form inForm)
    {
      mForm = inForm;
    }

    public object SelectedValue(ComboBox inControl)
    {
      return (SelectedValue(mForm, inControl));
    }

    private delegate object SelectedValueDelegate(Form inForm, ComboBox inControl);

    public static object SelectedValue(Form inForm, ComboBox inControl)
    {
      // On the UI thread InvokeRequired is false, so the re-entered call reads the property
      // directly and the recursion stops after one hop.
      if (inForm.InvokeRequired)
      {
        // The delegate's signature picks which method the method group binds to, and Invoke needs
        // a Delegate plus an object array of arguments.
        SelectedValueDelegate _Proc = SelectedValue;
        object[] _Args = { inForm, inControl };
        return (inForm.Invoke(_Proc, _Args));
      }

      return (inControl.SelectedValue);
    }

    /* """""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""" */

    public int SelectedIndex(ComboBox inControl)
    {
      return (SelectedIndex(mForm, inControl));
    }

    private delegate int SelectedIndexDelegate(Form inForm, ComboBox inControl);

    public static int SelectedIndex(Form inForm, ComboBox inControl)
    {
      if (inForm.InvokeRequired)
      {
        SelectedIndexDelegate _Proc = SelectedIndex;
        object[] _Args = { inForm, inControl };
        // Invoke returns object, so the marshalled int is unboxed here.
        return ((int)inForm.Invoke(_Proc, _Args));
      }

      return (inControl.SelectedIndex);
    }

    /* """""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""" */

    public string Text(Control inControl)
    {
      return (Text(mForm, inControl));
    }
    private delegate string TextDelegate(Form inForm, Control inControl);

    public static string Text(Form inForm, Control inControl)
    {
      if (inForm.InvokeRequired)
      {
        // Text is overloaded, and the two-parameter delegate type binds this getter rather than
        // the three-parameter setter.
        TextDelegate _Proc = Text;
        object[] _Args = { inForm, inControl };
        return ((string)inForm.Invoke(_Proc, _Args));
      }

      return (inControl.Text);
    }

    /* """""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""" */

    public void Text(Control inControl, string inValue)
    {
      Text(mForm, inControl, inValue);
    }
    private delegate void SetTextDelegate(Form inForm, Control inControl, string inValue);


    public static void Text(Form inForm, Control inControl, string inValue)
    {
      if (inForm.InvokeRequired)
      {
        // The three-parameter delegate type binds the setter overload, so the value is assigned on
        // the UI thread.
        SetTextDelegate _Proc = Text;
        object[] _Args = { inForm, inControl, inValue };
        // Invoke is synchronous, so once this returns the control already shows the new text.
        inForm.Invoke(_Proc, _Args);
        return;
      }

      inControl.Text = inValue;
    }

    /* """""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""" */

    public bool Checked(CheckBox inControl)
    {
      return (Checked(mForm, inControl));
    }
    private delegate bool CheckedDelegate(Form inForm, CheckBox inControl);

    public static bool Checked(Form inForm, CheckBox inControl)
    {
      if (inForm.InvokeRequired == true)
      {
        CheckedDelegate _Proc = Checked;
        object[] _Args = { inForm, inControl };
        return ((bool)inForm.Invoke(_Proc, _Args));
      }

      // Only CheckState.Checked counts, so an indeterminate box reads as false here. Indeterminate
      // tests that state separately.
      return (inControl.CheckState == CheckState.Checked);
    }

    /* """""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""" */

    public bool Indeterminate(CheckBox inControl)
    {
      return (Indeterminate(mForm, inControl));
    }
    private delegate bool IndeterminateDelegate(Form inForm, CheckBox inControl);

    public static bool Indeterminate(Form inForm, CheckBox inControl)
    {
      if (inForm.InvokeRequired == true)
      {
        IndeterminateDelegate _Proc = Indeterminate;
        object[] _Args = { inForm, inControl };
        return ((bool)inForm.Invoke(_Proc, _Args));
      }

      return (inControl.CheckState == CheckState.Indeterminate);
    }

    /* """""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""""" */

    public void PerformStep(ProgressBar inControl)
    {
      PerformStep(mForm, inControl);
    }
    private delegate void StepDelegate(Form inForm, ProgressBar inControl);

    public static void PerformStep(Form inForm, ProgressBar inControl)
    {
      if (inForm.InvokeRequired == true)
      {
        StepDelegate _Proc = PerformStep;
        object[] _Args = { inForm, inControl };
        inForm.Invoke(_Proc, _Args);
        return;
      }

      // Advances the bar by its Step property.
      inControl.PerformStep();
    }
  }
}
