using System;
using System.Xml;
using MathCatDotNetAPI;

namespace MathServer
{
    internal class Speech
    {
        public Speech()
        {
            // Read in the Math Describer XML Language File
            string mathServerXMLFile = Global.GetSettingsFilePath("MathDescriber.xml");
            if (mathServerXMLFile == null)
            {
                MathViewerMessage.Show(string.Format(StringResource.FileNotFound, "MathDescriber.xml"));
                return;
            }

            try
            {
                m_languageDocument.Load(mathServerXMLFile);
            }
            catch (Exception)
            {
                MathViewerMessage.Show(string.Format(StringResource.OpenFileError, mathServerXMLFile));
                return;
            }

            m_reader = new XmlNodeReader(m_languageDocument);
        }

        /// <summary>
        /// Gets the description for the element.
        /// </summary>
        /// <param name="element">The element to get the description for.</param>
        /// <returns>The element's description.</returns>
        public string GetDescriptionForElement(Element element)
        {
            string description = null;
            try
            {
                EquationDescriber describer = new EquationDescriber(m_languageDocument);
                description = describer.GetDescription(element);
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                description = StringResource.DescriptionError;
            }

            return description;
        }

        /// <summary>
        /// Gets the description for any stack related element.
        /// </summary>
        /// <param name="element">The element to get the description for.</param>
        /// <param name="includeColumnAndOrRowInfo">A bit field of which info to include in the description. 
        /// 0: no column or row information 
        /// 1: Column info, 2: Row info, 
        /// 127 means include both row and column info. This is here because the typical behavior at the end of
        /// an equation is to say e.g. "End of tabular 3 reduced to 1 column and 1 row". However, there is scenarios
        /// where we want to voice only one such phrase or none at all. This argument and logic was added to
        /// accommodate those scenarios.</param>
        /// <returns>The element's description.</returns>
        public string GetStackItemDescription(Element element, int includeColumnAndOrRowInfo)
        {
            string description = null;
            try
            {
                StackDescriber describer = new StackDescriber(m_languageDocument);
                description = describer.GetDescription(element, (StackInfoFlags)includeColumnAndOrRowInfo);
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                description = StringResource.DescriptionError;
            }

            return description;
        }

        /// <summary>
        /// Gets the description for any table related element. This expects RowCount, ColumnCount,
        /// RowIndex and ColumnIndex to be in the descriptionData.
        /// </summary>
        /// <param name="element">The element to get the description for.</param>
        /// <param name="includeColumnAndOrRowInfo">A bit field of which info to include in the description. 
        /// 0: no column or row information 
        /// 1: Column info, 2: Row info, 
        /// 127 means include both row and column info. This is here because the typical behavior at the end of
        /// an equation is to say e.g. "End of tabular 3 reduced to 1 column and 1 row". However, there is scenarios
        /// where we want to voice only one such phrase or none at all. This argument and logic was added to
        /// accommodate those scenarios.</param>
        /// <returns>The element's description.</returns>
        public string GetTableItemDescription(Element element, int includeColumnAndOrRowInfo)
        {
            string description = null;
            try
            {
                TableDescriber describer = new TableDescriber(m_languageDocument);
                description = describer.GetDescription(element, (TableInfoFlags)includeColumnAndOrRowInfo);
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                description = StringResource.DescriptionError;
            }

            return description;
        }

        /// <summary>
        /// Gets the summary for the Stack element. This expects an ElementType.Stack element
        /// to be passed in as the element argument. Only simple arithmatic problems work here.
        /// </summary>
        public string GetStackSummary(Element element)
        {
            string description = null;
            try
            {
                StackDescriber describer = new StackDescriber(m_languageDocument);
                description = describer.GetSummary(element);
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                description = StringResource.DescriptionError;
            }

            return description;
        }

        /// <summary>
        /// Gets a summary for the long division computation.
        /// </summary>
        public string GetLongDivisionSummary(Element element)
        {
            string description = null;
            try
            {
                LongDivisionDescriber describer = new LongDivisionDescriber(m_languageDocument);
                description = describer.GetSummary(element);
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                description = StringResource.DescriptionError;
            }

            return description;
        }

        /// <summary>
        /// Gets the summary for the Table element.
        /// </summary>
        public string GetTableSummary(Element element)
        {
            string description = null;
            try
            {
                TableDescriber describer = new TableDescriber(m_languageDocument);
                description = describer.GetSummary(element);
            }
            catch (Exception e)
            {
                Console.Write(e.ToString());
                description = StringResource.DescriptionError;
            }

            return description;
        }

        private readonly XmlNodeReader m_reader;
        private readonly XmlDocument m_languageDocument = new XmlDocument();
    }
}
