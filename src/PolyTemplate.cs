using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using HQ.Polygraphs;

namespace HQ
{
    /// <summary>
    /// Base of the chart recorder templates: writes an exam's chart questions where a polygraph
    /// recorder product reads them. The charts and template folders are local settings of each
    /// product; the derived classes give their defaults, build FilePath and write the files.
    /// </summary>
    public abstract class PolyTemplate
    {
        protected ConnMgr mConnMgr;
        protected PolygraphDetail.TestItem mTestItem;

        protected PolyTemplate(ConnMgr inConnMgr, string inProductName, string inShortName)
        {
            mConnMgr = inConnMgr;
            ProductName = inProductName;
            ShortName = inShortName;
        }

        /// <summary>
        /// The template last written for an exam; the exam window watches its charts folder.
        /// </summary>
        public static PolyTemplate CurrentTemplate { get; private set; }

        public string ProductName { get; private set; }
        public string ShortName { get; private set; }

        /// <summary>
        /// The folder the recorder saves its charts in.
        /// </summary>
        public string ChartsPath
        {
            get { return mConnMgr.ReadLocalSetting("POLYTEMPLATE_CHARTS_" + ShortName, ""); }
            set { mConnMgr.SaveLocalSetting("POLYTEMPLATE_CHARTS_" + ShortName, value); }
        }

        /// <summary>
        /// The folder the question files are written to; the charts folder when none is set.
        /// </summary>
        public string TemplatePath
        {
            get { return mConnMgr.ReadLocalSetting("POLYTEMPLATE_TEMPLATES_" + ShortName, ""); }
            set { mConnMgr.SaveLocalSetting("POLYTEMPLATE_TEMPLATES_" + ShortName, value); }
        }

        /// <summary>
        /// The file written for one chart; CreatePath sets it, with {0} for the chart number.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// The exam's files are named after the examinee and the test series.
        /// </summary>
        protected string FileName
        {
            get
            {
                string name = string.Format("{0}, {1} {2}", mTestItem.LastName, mTestItem.FirstName, mTestItem.Key?.Index);
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(c, '_');
                }
                return name;
            }
        }

        protected CLang Language
        {
            get { return mTestItem?.Language ?? CLang.Default; }
        }

        protected abstract void CreatePath();

        protected abstract bool DoSaveTemplate();

        /// <summary>
        /// Writes the exam's chart files. A folder that can't be made or written is reported and
        /// gives false.
        /// </summary>
        public bool SaveTemplate(IWin32Window inOwner, PolygraphDetail.TestItem inTestItem)
        {
            mTestItem = inTestItem;
            if (TemplatePath.Length == 0)
            {
                TemplatePath = ChartsPath;
            }
            try
            {
                Directory.CreateDirectory(TemplatePath);
                CreatePath();
                bool saved = DoSaveTemplate();
                CurrentTemplate = this;
                return saved;
            }
            catch (Exception x) when (x is IOException || x is UnauthorizedAccessException || x is ArgumentException || x is NotSupportedException)
            {
                MessageBox.Show(inOwner, string.Format(PolygraphsLocalization.s_TemplatePathError, TemplatePath, x.Message), ProductName,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// The active exam questions asked on one chart (0 is the first), in their order, or null
        /// past the exam's last chart. A question's Charts bits name its charts; 0 means all.
        /// </summary>
        protected ArrayList GetQuestionsForExport(PolygraphDetail.TestItem inTestItem, int inChart)
        {
            if (inTestItem.Questions == null || inChart >= inTestItem.Charts)
            {
                return null;
            }

            ArrayList questions = new ArrayList();
            foreach (PolygraphDetail.IQuestion question in inTestItem.Questions)
            {
                if (question.Inactive || !Tests.IsPolygraphQuestion(question.QuestionType))
                {
                    continue;
                }
                if (question.Charts == 0 || (question.Charts & (1 << inChart)) != 0)
                {
                    questions.Add(question);
                }
            }
            return questions;
        }
    }
}
