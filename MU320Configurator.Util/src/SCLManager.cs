using System;
using System.Xml;
using NLog;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Classe responsável por todas as ações relacionadas à um manager de arquivo SCL (leitura e escrita)
    /// </summary>
    public class SCLManager
    {
        #region "Construtores"

        public SCLManager()
        {

        }
        #endregion "Construtores"

        #region "Propriedades"
        /// <summary>
        /// Gestor de NameSpaces do Arquivo SCL
        /// </summary>
        public XmlNamespaceManager XMLManager { get; private set; }

        #endregion "Propriedades"

        #region "Métodos Públicos"
        /// <summary>
        /// Carrega o Arquivo SCL especificado.
        /// </summary>
        /// <param name="fileName">File Path/Name</param>
        /// <returns>Documento carregado, ou null em caso de erro</returns>
        public XmlDocument Load(string fileName)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver keeps the loader from fetching external DTDs or entities
                // referenced by the file.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);
                this.XMLManager = new XmlNamespaceManager(xmlDoc.NameTable);
                // The "scl" prefix must be used in XPath queries against this document, because
                // SCL elements live in this namespace and unprefixed names would match nothing.
                this.XMLManager.AddNamespace("scl", "http://www.iec.ch/61850/2003/SCL");

                return xmlDoc;
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and null is returned, and XMLManager keeps
                // the value from any earlier load.
                logger.ErrorException(string.Format("Error loading the SCL file '{0}': {1}", fileName, ex.Message), ex);
                return null;
            }
        }
        #endregion "Métodos Públicos"

        #region "Membros"

        private static Logger logger = LogManager.GetLogger("Util.SCLManager");

        #endregion "Membros"
    }
}
