/*
 * Reports an exception to the user in a modal message box owned by the given form, showing the
 * action in progress, the exception type, its message and its stack trace.
 */
namespace Microsoft.Samples.Office.STExplorer {
   using System;
   using System.Windows.Forms;
   
   
   public class Utils {
      
      /// <summary>
      /// A protected constructor blocks direct instantiation but still allows subclasses.
      /// </summary>
      protected Utils() {
      }
      
      public static void ShowErrorNotification(Form theForm, Exception exc, string actionDescription) {
         // Any exception thrown while formatting or showing the message is swallowed, so reporting
         // an error never throws back to the caller.
         try {
            // The action description is inserted after "While", so pass a phrase such as "opening
            // the file".
            string text = String.Format("While {0} an {1} exception was caught with the following message: {2}\n\n{3}", actionDescription, exc.GetType().ToString(), exc.Message, exc.StackTrace);
            MessageBox.Show(theForm, text, "Unexpected Exception", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
         }
         catch (Exception ) {
         }
      }
   }
}
