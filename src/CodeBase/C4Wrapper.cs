using System;
using System.Runtime.InteropServices;

namespace CodeBase
{
    // Relates...


    public class Relate4set : Relate4
    {

        /// <summary>
        /// Every import here takes the native relation as a 32-bit handle. The methods below pass
        /// the relate field through unchanged, so they act on whatever handle a constructor, init
        /// or copy last stored.
        /// </summary>
        [DllImport("c4dll.dll")]
        static extern int relate4bottom(
         [MarshalAs(UnmanagedType.I4)] Int32 relate4);

        [DllImport("c4dll.dll")]
        static extern void relate4changed(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4);

        [DllImport("c4dll.dll")]
        static extern uint relate4count(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4);

        [DllImport("c4dll.dll")]
        static extern int relate4doAll(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4);

        [DllImport("c4dll.dll")]
        static extern int relate4eof(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4);
        
        [DllImport("c4dll.dll")]
        static extern int relate4free(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4,
            Int32 value);

        

        [DllImport("c4dll.dll")]
        static extern int relate4init(
            [MarshalAs(UnmanagedType.I4)] Int32 data4);

        [DllImport("c4dll.dll")]
        static extern int relate4lockAdd(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4);

        [DllImport("c4dll.dll")]
        static extern int relate4optimizeable(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4);


        [DllImport("c4dll.dll")]
        static extern int relate4querySet(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4,
            [MarshalAs(UnmanagedType.LPStr)] string query);

        [DllImport("c4dll.dll")]
        static extern int relate4skip(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4,
            [MarshalAs(UnmanagedType.I4)] Int32 l);

        [DllImport("c4dll.dll")]
        static extern int relate4skipEnable(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4,
            [MarshalAs(UnmanagedType.I4)] Int32 doEnable);
        
        [DllImport("c4dll.dll")]
        static extern int relate4sortSet(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4,
            [MarshalAs(UnmanagedType.LPStr)] string sort);

        [DllImport("c4dll.dll")]
        static extern int relate4top(
            [MarshalAs(UnmanagedType.I4)] Int32 relate4);

        
        // Relate 4 Constructors

        /// <summary>
        ///  Construct from Data4.
        /// </summary>
        /// <param name="data">Data to be used.</param>
        public Relate4set(Data4 data)
        {
            // Unlike init, this constructor does not record the Code4, so code4 keeps whatever the
            // base gave it and error codes from this data's Code4 are not read here.
            this.relate = Relate4set.relate4init(data.dat());
        }

        /// <summary>
        ///  Construct from nothing.
        /// </summary>
        public Relate4set() { this.relate = 0; }

        /// <summary>
        /// Construct from another relationship.
        /// </summary>
        /// <param name="r">Another relationship.</param>
        public Relate4set(Relate4 r)
        {
            // Copies r's handle instead of building a new relation. Both wrappers then drive the
            // same native relation, so it should be freed through only one of them; the other
            // keeps the old handle value.
            this.relate = r.rl();
        }

        /// <summary>
        ///  Go bottom in the current data set.
        /// </summary>
        /// <returns>0 if there is a record. -1 if there is no record.</returns>
        public Int32 bottom()
        {
            return Relate4set.relate4bottom(this.relate);
        }

        /// <summary>
        /// Tells the relation that data in the master file has changed, and that the detail file 
        /// associated with this relation it is necessary to do another doAll.  
        /// 
        /// Only needed for manual operation of a relationship (when automatic operation is turned off).
        /// </summary>
        public void changed()
        {
            Relate4set.relate4changed(this.relate);
        }

        /// <summary>
        ///  Returns the number of data objects in the relation set.
        /// </summary>
        /// <returns>Number of data objects in the relation set or zero (0) if there is a problem.</returns>
        public UInt32 count()
        {
            return Relate4set.relate4count(this.relate);
        }

        /// <summary>
        /// This function is the main driver for a relation set it should be called when the relation
        /// is being utilized in automatic mode.
        /// 
        /// It handles the subsequent updating of the detail records as you skip based on the action 
        /// specified by the parameters of the relate4type call when the relation was created.
        /// </summary>
        public Int32 doAll()
        {
            return Relate4set.relate4doAll(this.relate);
        }


        /// <summary>
        ///  Tells whether or not we are at the end of the set of relations.
        /// </summary>
        public Int32 eof()
        {
            return Relate4set.relate4eof(this.relate);
        }

        /// <summary>
        ///  De-allocates the memory and other resources associated with the relation.
        /// </summary>
        public Int32 free()
        {
            // The parameterless form always passes 0 as the second argument. The overload below
            // passes the caller's value through instead.
            Int32 a = Relate4set.relate4free(this.relate, 0);
            // Reset after the native call so later calls on this wrapper send 0 rather than a
            // released handle.
            this.relate = 0;        // Done in relate4free
            return a;
        }

        /// <summary>
        ///  De-allocates the memory and other resources associated with the relation.
        /// </summary>
        public Int32 free(Int32 p)
        {
            Int32 a = Relate4set.relate4free(this.relate, p);
            this.relate = 0;        // Done in relate4free
            return a;
        }

        /// <summary>
        ///  Setup the structures that are required to do hierarchical relations between data files.
        /// </summary>
        public Int32 init(Data4 data)
        {
            this.relate = Relate4set.relate4init(data.dat());
            this.code4 = data.cod();

            // Callers should check this result, not the handle, to see whether relate4init failed.
            // The error code is read from the Code4 of the data passed in.
            return Error4.code4errorCode(this.code4, -5);
        }

        /// <summary>
        ///  Locks out any modifications to the data files in the relation structure by any other C/S clients.
        /// </summary>
        public Int32 lockAdd()
        {
            return Relate4set.relate4lockAdd(this.relate);
        }

        public Int32 optimizeable()
        {
            return Relate4set.relate4optimizeable(this.relate);
        }

        /// <summary>
        /// If you need to set the query on the detail data file for a relation.
        /// </summary>
        /// <param name="p">The query expression to define the query expression of the detail data file.</param>
        public Int32 querySet(string p)
        {
            return Relate4set.relate4querySet(this.relate, p);
        }
        
        /// <summary>
        /// Skips "l" detail records in a relation set. 
        /// 
        /// The destination for the skipping is determined by the relationship type used in the relation create. 
        /// The skip can go forward and backward.
        /// </summary>
        /// <param name="l">Number of skips forward (+) or backward (-).</param>
        public Int32 skip(Int32 l)
        {
            // A negative count moves backward. The return value comes straight from the native
            // call and is not interpreted here.
            return Relate4set.relate4skip(this.relate, l);
        }

        /// <summary>
        ///  Enable or disable hierarchal skipping of the relation detail files.
        /// </summary>
        /// <param name="doEnable">Non-zero to enable skipping, zero to disable.</param>
        public Int32 skipEnable(Int32 doEnable)
        {
            return Relate4set.relate4skipEnable(this.relate, doEnable);
        }

        /// <summary>
        ///  Set the key used to sort the detail files in a relation. 
        /// </summary>
        /// <param name="sort">The sorting expression or "\" to leave the sort intact.</param>
        public Int32 sortSet(string sort)
        {
            return Relate4set.relate4sortSet(this.relate, sort);
        }

        /// <summary>
        ///  Go to the first sequential relation. 
        /// </summary>
        public Int32 top()
        {
            return Relate4set.relate4top(this.relate);
        }
        
    }


    // Report

    public class Report4 : Error4
    {
        // Structs
        protected Int32 report;

        // Imports

        [DllImport("c4dll.dll")]
        static extern Int32 report4do(
            [MarshalAs(UnmanagedType.I4)] Int32 report4);

        /// <summary>
        /// The three trailing flags are separate I4 values. free below fixes printerFree and leaves
        /// only the other two to the caller.
        /// </summary>
        [DllImport("c4dll.dll")]
        static extern void report4freeLow(
            [MarshalAs(UnmanagedType.I4)] Int32 report4,
            [MarshalAs(UnmanagedType.I4)] Int32 freeRelate,
            [MarshalAs(UnmanagedType.I4)] Int32 closeFiles,
            [MarshalAs(UnmanagedType.I4)] Int32 printerFree);

        [DllImport("c4dll.dll")]
        static extern Int32 report4parent(
            [MarshalAs(UnmanagedType.I4)] Int32 report4,
            [MarshalAs(UnmanagedType.I4)] Int32 hWnd);

        [DllImport("c4dll.dll")]
        static extern void report4printerSelect(
            [MarshalAs(UnmanagedType.I4)] Int32 report4);

        [DllImport("c4dll.dll")]
        static extern Int32 report4retrieve(
            [MarshalAs(UnmanagedType.I4)] Int32 code4,
            [MarshalAs(UnmanagedType.LPStr)] string fileName,
            [MarshalAs(UnmanagedType.I4)] Int32 openFiles,
            [MarshalAs(UnmanagedType.LPStr)] string dataPath);

        [DllImport("c4dll.dll")]
        static extern Int32 report4toScreen(
            [MarshalAs(UnmanagedType.I4)] Int32 report4,
            [MarshalAs(UnmanagedType.I4)] Int32 toScreen);

        /// <summary>
        ///  Constructor
        /// </summary>
        public Report4()
        {
            // Stays 0 until retrieve succeeds. The other methods pass it to the native library
            // without checking, so retrieve must run first.
            report = 0;
        }

        /// <summary>
        ///  Will run a report using the default options settings and the printer driver to an default printer device.
        /// </summary>
        /// <returns>Code4.r4success on success or error code.</returns>
        public Int32 doReport()
        {
            return Report4.report4do(this.report);
        }

        /// <summary>
        ///  Release the resources used in this report (not the "parent" code4)
        /// </summary>
        public void free(Int32 freeRelate, Int32 closeFiles)
        {
            // printerFree is always 1 here. Callers choose only whether the relation is freed and
            // whether files are closed.
            Report4.report4freeLow(this.report, freeRelate, closeFiles, 1);
            // Cleared so a second free or a later call does not reuse the released handle.
            this.report = 0;            // Done in Report4.report4freeLow
            
        }


        /// <summary>
        /// Sets the parent window handle used by the pre-view window.
        /// By using this function you can have a window on your screen which contains a children 
        /// window, the pre-view window, as an embedded window rather than having the pre-view 
        /// window be it's own independent window.
        /// </summary>
        /// <param name="handle">Parent handle</param>
        /// <returns>Code4.r4success on success or error code.</returns>
        public Int32 parent(IntPtr handle)
        {
            // Narrowed to fit the I4 import. IntPtr.ToInt32 throws OverflowException when the
            // handle value does not fit in 32 bits.
            return Report4.report4parent(this.report, handle.ToInt32());
        }

        /// <summary>
        /// This function presents a select printer dialog and allows the user to select which 
        /// printer the report will be printed on.  
        /// 
        /// Normally, this function is called at program start-up and only used once. Since the 
        /// printer selection is remembered during the life of the report, you do not need to 
        /// call this function every time you run a report unless the user wishes to explicitly 
        /// change the printer.
        /// </summary>
        public void printerSelect()
        {
            Report4.report4printerSelect(this.report);
        }

        /// <summary>
        ///  Retrieves a defined report. Other report functions require a report that has been 
        ///  retrieved via this function.
        /// </summary>
        /// <param name="code4">A pointer to a code4 structure (all S4 site applications must use a 
        /// code4 structure somewhere within their applications).</param>
        /// <param name="fileName">The filename of the report file (without the extension, .frx).</param>
        /// <param name="openFiles">Whether to try to open all the relevant and defined files to your applications specified paths. </param>
        /// <param name="dataPath">The path for all sub-files (such as alternate files, 
        /// the detail files of a relation, or files used by functions in the report) 
        /// if they are not specified with a path.</param>
        /// <returns>Code4.r4success on success or error code.</returns>
        public Int32 retrieve(ref Code4 code4, string fileName, Int32 openFiles, string dataPath)
        {
            // The handle is stored whatever comes back. Success is judged from code4.errorCode
            // after the call, so callers must check the return value before using this report.
            this.report = Report4.report4retrieve(code4.cod(), fileName, openFiles, dataPath);
            return code4.errorCode;
        }

        /// <summary>
        /// Sets the display to directory to the screen (as opposed to the physical printer) if the 
        /// parameter is non-zero. If it is zero the report goes to the printer.
        /// 
        /// This function is also useful if you want to override an existing Set Display To 
        /// selection (either from your code, or from a report file) for a particular report isntance.
        /// </summary>
        /// <param name="toScreen">Whether to send output to screen.</param>
        /// <returns>Code4.r4success on success or error code.</returns>
        public Int32 toScreen(Int32 toScreen)
        {
            return Report4.report4toScreen(this.report, toScreen);
        }       

    }
}
