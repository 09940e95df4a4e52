/*
 * Attaches input rules to Windows Forms text boxes. Each Filter subclass hooks the box's KeyPress
 * event to reject characters as they are typed, and its Validating event to check, and sometimes
 * reformat, the text when focus leaves. The base constructor subscribes both handlers and keeps
 * the delegates so RemoveFilters can detach the same instances. DoValidating runs the subclass's
 * Validating override and reacts to a false result: it can cancel the focus change, colour the box
 * salmon and, on a repeat failure, show a message box. Several subclasses also expose public
 * static Strip and Format helpers that normalize values outside the event flow.
 */
using System;
namespace HQ;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HQ.Data_Access;

// Main Filter class.  Subclasses will be instantiated for each filter type
public abstract class Filter
{
	/// <summary>
	/// Optional gate checked before every validation; returning false skips the check entirely, so
	/// the box keeps its current colour and focus is never held.
	/// </summary>
	public delegate bool ShouldValidateType(Filter inFilter);

	/// <summary>
	/// The filtered box, fixed at construction; every handler in the subclasses reads or rewrites
	/// its Text.
	/// </summary>
	protected TextBoxBase mTB;
	/// <summary>
	/// True while the box is painted salmon after a failed validation; it also makes
	/// ValidationFailed show its message on the next failure.
	/// </summary>
	protected bool mShowingWarning;
	protected Color mOrigBackColor;
	/// <summary>
	/// The stored handler delegates let RemoveFilters unsubscribe exactly the instances that the
	/// constructor added.
	/// </summary>
	protected KeyPressEventHandler mKPEV;
	protected System.ComponentModel.CancelEventHandler mCEEV;

	/// <summary>
	/// When this is null, validation always runs.
	/// </summary>
	public ShouldValidateType? ShouldValidate;

	public virtual void RemoveFilters()
	{
		// After this the box behaves as a plain text box, though a salmon warning colour already
		// applied is not reset.
		mTB.KeyPress -= mKPEV;
		mTB.Validating -= mCEEV;
	}

	protected Filter(TextBoxBase inTB)
	{
		// Install Event Handlers
		mTB = inTB;
		// Captured before any warning, so a later successful validation restores this colour.
		mOrigBackColor = mTB.BackColor;
		// KeyPress is virtual, so the delegate created here calls the subclass override even
		// though the base constructor is running.
		inTB.KeyPress += mKPEV = this.KeyPress;
		inTB.Validating += mCEEV = DoValidating;
	}

	protected Form? GetOwningForm()
	{
        if(mTB == null)
            return null;
		// Walks up the Parent chain until a Form is found; returns null when the box is not hosted
		// on a form.
		Control? up = mTB.Parent;
		while(up != null && !(up is Form))
			up = up.Parent;
		return up as Form;
	}

	// Always called
	protected void DoValidating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		// The else below pairs with the inner if, so failures are handled only when validation
		// actually ran.
		if(ShouldValidate == null || ShouldValidate(this))
			if(Validating(sender, e))
			{
				if(mShowingWarning)
				{
					mTB.BackColor = mOrigBackColor;
					mShowingWarning = false;
				}
			} else
			{
				Form? form = GetOwningForm();
				// Focus is held only while the user moves within the same form, or when no form
				// hosts the box; switching to another window is never blocked.
				if(form == null || form.ContainsFocus)
					e.Cancel = true;
				// ValidationFailed in this class always returns false, so a focused box turns
				// salmon. On the first failure no message appears because mShowingWarning is still
				// false; a second failure while it stays salmon shows the message box.
				if(mTB.Focused && !ValidationFailed())
				{
					mTB.BackColor = Color.Salmon;
					mShowingWarning = true;
				}
			}
	}

	// Redefine this to implement validation logic
	protected virtual bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		// Default accepts any text, so a subclass that does not override this never triggers a
		// warning.
		return true;
	}

	// Redefine this to implement restrictive input logic
	protected virtual void KeyPress(object? sender, KeyPressEventArgs e)
	{
	}

	protected virtual string ValidationFailedMessage()
	{
		return "Field validation failed.  Please check the information you entered for errors.";
	}

	// Called if the subclass doesn't want to override the control
	// window to simply display the message
	protected virtual bool ValidationFailed()
	{
		// Shows the message only when a warning is already displayed, so the box turning salmon is
		// the first signal and the dialog comes on a repeat failure.
		if (mShowingWarning)
			MessageBox.Show(ValidationFailedMessage(), "Validation Failed",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
		return false;
	}

	protected bool StdKey(char inChar)
	{
		// Only backspace counts as a standard key; every subclass's KeyPress lets it through so
		// the user can always delete.
		return inChar == '\b';	// Then it's a Backspace.
	}
}

// Derived class that only allows numeric input
public class DigitFilter : Filter
{
	/// <summary>
	/// Zero, the value the one-argument constructor leaves, means no digit limit.
	/// </summary>
	private int mMaxDigits;  // If greater than zero, limits the number of digits

	public DigitFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	public DigitFilter(TextBoxBase inTB, int inLimit)
		: base(inTB)
	{
		mMaxDigits = inLimit;
	}

	public static string Strip(string inText)
	{
		// Only commas are removed; other characters are kept.
		return inText.Replace(",", "");
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		if(char.IsNumber(e.KeyChar) || StdKey(e.KeyChar))
		{
			// Example with a limit of 5: with "12345" in the box and nothing selected, typing '6'
			// is rejected. If any text is selected the key is allowed because it replaces the
			// selection. The length counts every character in the box.
			if(!StdKey(e.KeyChar) &&  // Don't process standard keys
				mMaxDigits > 0 &&
				mTB.Text.Length >= mMaxDigits && mTB.SelectionLength == 0)
			{
				e.Handled = true;
				return;
			}
			// Actually allow the change - do nothing
		} else
		{
			e.Handled = true;
		}
	}
}

// Derived class to enforce length requirements
public class LimitingFilter : Filter
{
	/// <summary>
	/// Negative values mean no limit; both are overwritten by SetLimits in the constructor.
	/// </summary>
	private int mMaxLength = -1;
	private int mMinLength = -1;

	public LimitingFilter(TextBoxBase inTB, int inMinLimit, int inMaxLimit)
		: base(inTB)
	{
		SetLimits(inMinLimit, inMaxLimit);
	}

	public void SetLimits(int inMinLimit, int inMaxLimit)
	{
		// When the limit changes, so does the filters operation
		mMinLength = inMinLimit;
		mMaxLength = inMaxLimit;
		// A maximum of zero or less sets MaxLength to int.MaxValue, so no maximum is enforced
		// while typing.
		mTB.MaxLength = mMaxLength > 0 ? mMaxLength : int.MaxValue;
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		// A negative minimum accepts any text; a minimum of 0 also accepts everything.
		if(mMinLength < 0)
			return true;
		return mTB.Text.Length >= mMinLength;
	}
}

// Derived class that restricts dollar ammounts to valid values
public class DollarFilter : Filter
{
	public DollarFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		if(char.IsNumber(e.KeyChar) ||
			e.KeyChar == '.' || StdKey(e.KeyChar))
		{
			// Allows a single decimal point: a second '.' is rejected if the box already holds
			// one.
			if(e.KeyChar == '.' &&
			   mTB.Text.Contains("."))
			{
				e.Handled = true;
			}
		} else
		{
			e.Handled = true;
		}
	}
}

// Derived class that restricts SSN inputs to valid values with autoformatting
public class SSNFilter : Filter
{
	public SSNFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	public static string Strip(string inText)
	{
		// Drops dashes and upper-cases, so formatted and raw entries compare the same.
		return inText.Replace("-", "").ToUpper();
	}

	public static string Strip(TextBoxBase inTB)
	{
		return Strip(inTB.Text);
	}

	public static string Format(string? inText)
	{
		if(inText == null) {
			return "";
		}
		string txt = Strip(inText);
		if (txt.Length == 0)
			return "";
		// Nine characters are grouped 3-2-4, e.g. "123456789" becomes "123-45-6789".
		if (txt.Length == 9)
			return $"{txt.Substring(0, 3)}-{txt.Substring(3, 2)}-{txt.Substring(5, 4)}";
		if (txt.Length == 10)
		{
			// A ten-character value starting with a letter is returned stripped and upper-cased;
			// otherwise it is grouped 3-2-4-1.
			if (char.IsLetter(txt[0]))
				return txt.ToUpper();  // Extension 76-51-7990-R
			return $"{txt.Substring(0, 3)}-{txt.Substring(3, 2)}-{txt.Substring(5, 4)}-{txt.Substring(9, 1)}";
		}
		if (txt.Length == 18)
		{
			// Must be an alien format
			return txt.ToUpper();  // XX7004062773323019
		}
		// Any other length yields an empty string, which the TextBoxBase overload treats as "leave
		// the box alone".
		return "";
	}

	public static bool Format(TextBoxBase? inTB, string inText)
	{
		string fixedText = Format(inText);

		// An empty result leaves the box text untouched, and every path returns true, so this
		// filter's validation never cancels focus.
		if (fixedText.Length == 0)
			return true;  // Always blank or wrong - perfect

		if (inTB != null)
		{
			inTB.Text = fixedText;
		}

		return true;
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		// sender is the box raising Validating, which is the box this filter was attached to.
		return Format(sender as TextBoxBase, (sender as TextBoxBase)!.Text);
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
	}
}

// Derived class that restricts Vehicle License inputs to valid values with autoformatting
public class VehicleLicenseFilter : Filter
{
	public VehicleLicenseFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	public static string Strip(string inText)
	{
		// Only spaces are removed; case is handled by the Format overloads.
		return inText.Replace(" ", "");
	}

	public static string Strip(TextBoxBase inTB)
	{
		return Strip(inTB.Text);
	}

	public static string Format(string inText)
	{
		// DAL201
		string fixedText = "";

		string txt = Strip(inText);
		if (txt.Length == 0)
			return fixedText;

		// Six characters become "ABC DEF" (3+3) and seven become "ABC DEFG" (3+4), both
		// upper-cased.
		if (txt.Length == 6)
			fixedText = $"{txt.Substring(0, 3).ToUpper()} {txt.Substring(3, 3).ToUpper()}";
		else if (txt.Length == 7)
			fixedText = $"{txt.Substring(0, 3).ToUpper()} {txt.Substring(3, 4).ToUpper()}";
		else
			return inText; // Don't reformat wrong numbers

		return fixedText;
	}

	public static bool Format(string inText, out string outText)
	{
		// DAL201
		outText = "";

		string txt = Strip(inText);
		// An empty or all-space entry succeeds with an empty outText, so the TextBoxBase overload
		// clears such a box.
		if (txt.Length == 0)
			return true;  // Always blank is okay

		if (txt.Length != 6 && txt.Length != 7)
			return false;

		// Splits after the third character, matching the 6 and 7 length cases of the
		// string-returning overload.
		outText = $"{txt.Substring(0, 3).ToUpper()} {txt.Substring(3).ToUpper()}";

		return true;
	}

	public static bool Format(TextBoxBase inTB, string inText)
	{
		string fixedText;

		// On failure the box is left unchanged and false reaches DoValidating, which then holds
		// focus and shows the warning.
		if (!Format(inText, out fixedText))
			return false;

		inTB.Text = fixedText;

		return true;
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		return Format((sender as TextBoxBase)!, (sender as TextBoxBase)!.Text);
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		// Only letters, digits, spaces and backspace are accepted.
		if(char.IsNumber(e.KeyChar) || char.IsLetter(e.KeyChar) ||
			e.KeyChar == ' ' || StdKey(e.KeyChar))
		{
		} else
		{
			e.Handled = true;
		}
	}
}

// Derived class that restricts employee numbers to valid values
public class EmpNumFilter : Filter
{
	public EmpNumFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		TextBoxBase tb = (sender as TextBoxBase)!;
		if(tb.Text.Length == 0)
			return true;
		// A non-empty number must be exactly 9 characters; valid text is written back upper-cased.
		if(tb.Text.Length != 9)
			return false;

		tb.Text = tb.Text.ToUpper();

		return true;
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		// The rule depends on the current text length, not on the caret position: the first three
		// characters must be letters, and all later ones digits.
		if((sender as TextBoxBase)!.Text.Length < 3)
		{
			if(char.IsLetter(e.KeyChar) || StdKey(e.KeyChar))
			{
			} else
			{
				e.Handled = true;
			}
		} else
		{
			if(char.IsNumber(e.KeyChar) || StdKey(e.KeyChar))
			{
			} else
			{
				e.Handled = true;
			}
		}
	}
}

// Derived class that restricts client numbers to valid values
public class ClientNumFilter : Filter
{
	public ClientNumFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		TextBoxBase tb = (sender as TextBoxBase)!;
		if(tb.Text.Length == 0)
			return true;
		// Accepts 9 to 11 characters, or an empty box.
		if(tb.Text.Length < 9 || tb.Text.Length > 11)
			return false;

		tb.Text = tb.Text.ToUpper();

		return true;
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		// The first four characters may be letters or digits; after that only digits are accepted.
		if((sender as TextBoxBase)!.Text.Length < 4)
		{
			if(char.IsNumber(e.KeyChar) || char.IsLetter(e.KeyChar) || StdKey(e.KeyChar))
			{
			} else
			{
				e.Handled = true;
			}
		} else
		{
			if(char.IsNumber(e.KeyChar) || StdKey(e.KeyChar))
			{
			} else
			{
				e.Handled = true;
			}
		}
	}
}

// Derived class that restricts Phone numbers to valid values with autoformatting
public class PhoneNumFilter : Filter
{
	public PhoneNumFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	public static string Strip(string inText)
    {
        if (string.IsNullOrEmpty(inText))
            return "";

        // Any letter makes the whole value empty, so on validation a box containing letters is
        // cleared.
        if (inText.Count(x => char.IsLetter(x)) > 0)
            return "";

        // Removes common separators, e.g. "(555) 123-4567" becomes "5551234567".
        string stripped = inText.Replace("-", "");
		stripped = stripped.Replace("\\", "");
		stripped = stripped.Replace("/", "");
		stripped = stripped.Replace("(", "");
		stripped = stripped.Replace(")", "");
		stripped = stripped.Replace(" ", "");
		stripped = stripped.Replace(".", "");
		return stripped;
	}

	public static string Strip(TextBoxBase inTB)
	{
		return Strip(inTB.Text);
	}

	public static string Format(string inText, CountryCode? inCountry = null, bool inIncludeCountryCode = false)
	{
		string outText;

		// The out overload returns true on every path, so this returns the formatted text.
		if (!Format(inText, out outText, inCountry, inIncludeCountryCode))
			return inText;

		return outText;
	}

	public static bool Format(string inText, out string outText, CountryCode? inCountry = null, bool inIncludeCountryCode = false)
	{
		outText = "";

		string txt = Strip(inText);
		if (txt.Length == 0)
			return true;

		// Ten digits with no country, or country code "1", become "(555) 123-4567"; other lengths
		// or countries keep the bare digits.
		if (txt.Length == 10 && (inCountry == null || inCountry.Code == "1"))
		{
			outText = $"({txt.Substring(0, 3)}) {txt.Substring(3, 3)}-{txt.Substring(6, 4)}";
		}
		else
		{
			// Format with country code
			if (inCountry != null && inIncludeCountryCode)
			{
				// The "+code " prefix is added only when a country is known and the caller asks
				// for it.
				outText = "+" + inCountry.Code + " " + txt;
			}
			else
			{
				outText = txt;
			}
		}
		return true;
	}

	public static bool Format(TextBoxBase inTB, string inText, CountryCode? inCountry = null, bool inIncludeCountryCode = false)
	{
		// An explicit country wins; otherwise the one selected in the box's Tag data is used.
		GetCountryCode(inTB, ref inCountry);

		string fixedText;

		if (!Format(inText, out fixedText, inCountry, inIncludeCountryCode))
			return false;

		inTB.Text = fixedText;

		return true;
	}

	protected static void GetCountryCode(TextBoxBase? inTB, ref CountryCode? ioCountryCode)
	{
		// Leaves an already supplied country untouched and only fills a null one.
		if (ioCountryCode != null)
			return;
		if (inTB == null)
			return;

		// The box's Tag may carry CountryCode.UIData; the selected item of its Countries list
		// supplies the country, and any other Tag leaves it null.
		CountryCode.UIData? uiData = inTB.Tag as CountryCode.UIData;
		if (uiData?.Countries != null)
			ioCountryCode = uiData.Countries.SelectedItem as CountryCode;
	}

    protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
        TextBoxBase? txt = sender as TextBoxBase;
		if(txt == null)
			return true;  // Somethign has gone very wrong

		CountryCode? cc = null;
		GetCountryCode(txt, ref cc);
		// inIncludeCountryCode stays false here, so validation never adds a "+" prefix.
		return Format(txt, txt.Text, cc);
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		// Typing allows digits, dashes, parentheses and backspace; spaces, dots and slashes are
		// not accepted as keys even though Strip removes them.
		if(char.IsNumber(e.KeyChar) || e.KeyChar == '-' || e.KeyChar == '(' || e.KeyChar == ')' || StdKey(e.KeyChar))
		{}
		else
		{
			e.Handled = true;
		}
	}
}

// Derived class that restricts Private ID inputs to valid values
public class PrivateIDFilter : Filter
{
	public PrivateIDFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	public static bool Format(TextBoxBase? inTB, string inText)
	{
		// Accepts any text and never changes the box.
		return true;
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		// Always return true.  The control will do nicer focus manipulation than the form
		return Format(sender as TextBoxBase, (sender as TextBoxBase)!.Text);
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		// Only digits, '*' and backspace can be typed.
		if(char.IsNumber(e.KeyChar) ||
			e.KeyChar == '*' || StdKey(e.KeyChar))
		{
		} else
		{
			e.Handled = true;
		}
	}
}

// Derived class that restricts PIN inputs to valid values
public class PINFilter : Filter
{
	public PINFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		string txt = (sender as TextBoxBase)!.Text;
		if(txt.Length == 0)
			return true;
		// A non-empty PIN must be exactly four characters.
		if(txt.Length != 4)
			return false;
		return true;
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		if(char.IsNumber(e.KeyChar) || StdKey(e.KeyChar))
		{
		} else
		{
			e.Handled = true;
		}
	}
}

// Derived class that restricts Password inputs to valid values
public class PasswordFilter : Filter
{
	public PasswordFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		string txt = (sender as TextBoxBase)!.Text;
		if(txt.Length == 0)
			return true;
		// Accepts up to eight characters; there is no minimum beyond allowing an empty box.
		if(txt.Length > 8)
			return false;
		return true;
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		// Only letters, digits and backspace can be typed.
		if(char.IsLetterOrDigit(e.KeyChar) || StdKey(e.KeyChar))
		{
		} else
		{
			e.Handled = true;
		}
	}
}

// Derived class that restricts Name inputs to valid values with autoformatting
public class NameFilter : Filter
{
	/// <summary>
	/// Both options default to false with the one-argument constructor: all-caps names are
	/// lower-cased and digits are rejected.
	/// </summary>
	private bool mAllowAllCaps;
	private bool mAllowNumbers;

	public NameFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	public NameFilter(TextBoxBase inTB, bool inAllowAllCaps, bool inAllowNumbers)
		: base(inTB)
	{
		mAllowAllCaps = inAllowAllCaps;
		mAllowNumbers = inAllowNumbers;
	}

	public static string Format(string t, bool inAllowAllCaps)
	{
		// Null or empty input is returned as is.
		if(t == null || t.Length == 0)
			return t!;

		// Now obey the acronym rule
		if(!inAllowAllCaps && t.Length > 1 && char.IsUpper(t[1]))
			t = t.ToLower();

		// Start caps at the beginning
		if(char.IsLower(t[0]))
		{
			// Example "mcdonald-smith": the first letter becomes 'M', the letter after the first
			// dash becomes 'S', and the Mc rule then gives "McDonald-Smith". A name like "JOHN",
			// whose second letter is upper case, is first lower-cased and comes out as "John".
			char upper = char.ToUpper(t[0]);
			t = upper + t.Substring(1, t.Length - 1);
		}
		// Look for Smith-Bean
		if(t.Contains("-"))
		{
			int dashLoc = t.IndexOf('-');
			// Only the first dash is handled, and only when a character follows it.
			if(dashLoc < t.Length - 1)
			{
				t = $"{t.Substring(0, dashLoc)}-{char.ToUpper(t[dashLoc + 1])}{t.Substring(dashLoc + 2)}";
			}
		}
		// Look for McSmith
		if(t.StartsWith("Mc") && t.Length >= 3)
		{
			t = $"{t.Substring(0, 2)}{char.ToUpper(t[2])}{t.Substring(3)}";
		}
		return t;
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		TextBoxBase txt = (sender as TextBoxBase)!;
		string t = txt.Text;
		if(t.Length == 0)
			return true;

		// Reformats on every non-empty validation and always succeeds, so this filter never holds
		// focus.
		txt.Text = Format(t, mAllowAllCaps);

		return true;
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		if(char.IsLetter(e.KeyChar) || e.KeyChar == '\'' || e.KeyChar == ' ' || e.KeyChar == ',' || e.KeyChar == '.' || e.KeyChar == '-' || e.KeyChar == '&' || StdKey(e.KeyChar))
		{
		} else
		{
			// Digits pass only when the filter was built with inAllowNumbers; every other
			// character outside the list above is rejected.
			if(!mAllowNumbers || !char.IsNumber(e.KeyChar))
				e.Handled = true;
		}
	}
}

// Derived class that restricts emails to valid ones
public class EmailFilter : Filter
{
	public EmailFilter(TextBoxBase inTB)
		: base(inTB)
	{
	}

	protected override bool Validating(object? sender, System.ComponentModel.CancelEventArgs e)
	{
		TextBoxBase txt = (sender as TextBoxBase)!;
		// The text is lower-cased first, and that lower-cased form is what gets written back on
		// success.
		string t = txt.Text.ToLower();
		if(t.Length == 0)
			return true;

		// Definitely not valid without an @ and a period
		if(t.IndexOf('@') == -1)
			return false;
		if(t.IndexOf('.') == -1)
			return false;
		// Spaces and angle brackets can reach the box without typing, because KeyPress already
		// rejects them.
		if(t.IndexOf(' ') != -1)
			return false;
		if(t.IndexOf('<') != -1)
			return false;
		if(t.IndexOf('>') != -1)
			return false;

		txt.Text = t;

		return true;
	}

	protected override void KeyPress(object? sender, KeyPressEventArgs e)
	{
		if(e.KeyChar == '@')
		{
			// A second '@' is rejected while typing if the box already contains one.
			if((sender as TextBoxBase)!.Text.IndexOf("@") != -1)
			{
				e.Handled = true;
			}
		} else
		{
			if(char.IsLetter(e.KeyChar) || char.IsDigit(e.KeyChar) || e.KeyChar == '-' || e.KeyChar == '.' || e.KeyChar == '_' || StdKey(e.KeyChar))
			{
			} else
			{
				e.Handled = true;
			}
		}
	}
}
