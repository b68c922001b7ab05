using System;
using Microsoft.Samples.Office.DORTATOR.Recognizers;

namespace Microsoft.Samples.Office.RecognizeTester
{
    /// <summary>
    /// Loads the registered recognizers in an AppDomain of their own, so that
    /// the smart tag libraries are let go when the adapter is disposed.
    /// </summary>
    public class CrossDomainRecognizerCollectionAdapter : IDisposable
    {
        private AppDomain _recognizerDomain = null;

        /// <summary>
        /// Creates the recognizer collection in a new AppDomain whose base is the program's folder, and loads it.
        /// </summary>
        public RecognizerCollection GetRecognizers()
        {
            AppDomainSetup domainSetup = new AppDomainSetup();
            domainSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            // The base directory is the program's folder, so the "mstdsl" assembly is resolved
            // from there in the new domain.
            _recognizerDomain = AppDomain.CreateDomain("RecognizerDomain", null, domainSetup);

            // Each call makes a new domain and overwrites the field, so Dispose unloads only the
            // last one. Use one adapter per call.
            RecognizerCollection rc = (RecognizerCollection)_recognizerDomain.CreateInstanceAndUnwrap("mstdsl", typeof(RecognizerCollection).FullName);
            rc.LoadRecognizers();
            return rc;
        }

        public void Dispose()
        {
            if (_recognizerDomain != null)
            {
                // After this the returned collection's domain is gone, so use the collection only
                // inside the adapter's lifetime.
                AppDomain.Unload(_recognizerDomain);
                _recognizerDomain = null;
            }
        }
    }
}
