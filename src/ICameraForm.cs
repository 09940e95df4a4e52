/*
 * Camera dialog contract: shown modally over an owner window, then exposing the captured photo and
 * metadata.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public interface ICameraForm
    {
        DialogResult ShowDialog(IWin32Window inWindow);
        Form Form { get; }
        string AreaName { get; }
        /// <summary>
        /// Captured image as raw bytes; Ext and FullPath describe its file form.
        /// </summary>
        byte[] Photo { get; }
        string Ext { get; }
        string FullPath { get; }
        DateTime PhotoDateTime { get; }
    }
}
