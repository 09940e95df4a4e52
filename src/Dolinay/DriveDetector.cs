/*
 * Declares the callback signature for drive detector event notifications.
 */
using Microsoft.Win32;

namespace Dolinay
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}
