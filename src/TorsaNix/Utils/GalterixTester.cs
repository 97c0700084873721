using System;
using TorsaNix.UserInterface;
using UnityEngine;

namespace TorsaNix.Utils
{
    /// <summary>
    /// A collection of methods for the assertion and reporting of in-Game errors. You can use these methods to track potential bugs.
    /// </summary>
    /// <remarks>
    /// Please use generic test methods such as <see cref="Test(bool,GalterixLogger.Severity,string,string,Nullable{int})"/> only when you can predict that similar errors might occur in different contexts. 
    /// When you detect a fatal bug that you know only where it might happen, then please use <see cref="ReportError(string,string,Nullable{int})"/> or <see cref="ReportFatal(string,string,Nullable{int})"/>.
    /// </remarks>
    public static class GalterixTester
    {
        /// <summary>
        /// Failed tests can be handled in a custom way by assigning <see cref="FailedConditionHandler"/> with your own custom <see cref="TestFailedConditionHandler"/> instead of using default tester behaviour.
        /// </summary>
        public static TestFailedConditionHandler FailedConditionHandler { get; set; }

        /// <summary>
        /// Test a condition and return it back. When the condition is false then Galterix tester will invoke <see cref="FailedConditionHandler"/> or if it equals to null then <see cref="DefaultFailedConditionHandler"/>.
        /// </summary>
        /// <param name="condition">The result of relational or conditional operation</param>
        /// <param name="severity">The failed test severity level</param>
        /// <param name="module">The module under test</param>
        /// <param name="failedConditionLazyMessage">The more descriptive message of condition failed met</param>
        /// <param name="code">The code specifying the exact location where galterix tester was called. Useful to be specified with unique numbers, i.e. different codes for different condition</param>
        /// <returns>The condition</returns>
        public static bool Test(
            bool condition, GalterixLogger.Severity severity, string module, GalterixLogger.LazyString failedConditionLazyMessage, int? code = null)
        {
            // The lazy message is only built when the condition fails, so passing tests pay
            // nothing for formatting. The handler is looked up on every call, so assigning or
            // clearing FailedConditionHandler takes effect on the next failure.
            if (!condition)
            {
                (FailedConditionHandler ?? DefaultFailedConditionHandler)(severity, module, failedConditionLazyMessage(), code);
            }
            // The condition comes back unchanged so callers can write "if (!Test(...)) return;".
            // When the handler throws, as the default does for Fatal, this return is never
            // reached.
            return condition;
        }

        /// <summary>
        /// Test a condition and return it back. When the condition is false then Galterix tester will invoke <see cref="FailedConditionHandler"/> or if it equals to null then <see cref="DefaultFailedConditionHandler"/>.
        /// </summary>
        /// <param name="condition">The result of relational or conditional operation</param>
        /// <param name="severity">The failed test severity level</param>
        /// <param name="module">The module under test</param>
        /// <param name="failedConditionMessage">The more descriptive message of condition failed met</param>
        /// <param name="code">The code specifying the exact location where galterix tester was called. Useful to be specified with unique numbers, i.e. different codes for different condition</param>
        /// <returns>The condition</returns>
        public static bool Test(
            bool condition, GalterixLogger.Severity severity, string module, string failedConditionMessage, int? code = null)
        {
            // Unlike the lazy overload, the message string is already built by the caller even
            // when the test passes.
            if (!condition)
            {
                (FailedConditionHandler ?? DefaultFailedConditionHandler)(severity, module, failedConditionMessage, code);
            }
            return condition;
        }

        /// <summary>
        /// Report a warning to Galterix tester, that something potentially wrong, potential problems have occurred without the need to test any condition. This will invoke <see cref="FailedConditionHandler"/> or if it equals to null then <see cref="DefaultFailedConditionHandler"/>.
        /// </summary>
        /// <param name="module">The module in which the potential problem was detected</param>
        /// <param name="message">The message of potential problem</param>
        /// <param name="code">The code specifying the exact location where galterix tester was called. Useful to be specified with unique numbers, i.e. different codes for different condition</param>
        public static void ReportWarning(string module, string message, int? code = null)
        {
            (FailedConditionHandler ?? DefaultFailedConditionHandler)(GalterixLogger.Severity.Warning, module, message, code);
        }

        /// <summary>
        /// Report an error to Galterix tester, that something potentially wrong, will probably have occurred without the need to test any condition. This will invoke <see cref="FailedConditionHandler"/> or if it equals to null then <see cref="DefaultFailedConditionHandler"/>.
        /// </summary>
        /// <param name="module">The module in which the critical error was detected</param>
        /// <param name="message">The message of critical error</param>
        /// <param name="code">The code specifying the exact location where galterix tester was called. Useful to be specified with unique numbers, i.e. different codes for different condition</param>
        public static void ReportError(string module, string message, int? code = null)
        {
            (FailedConditionHandler ?? DefaultFailedConditionHandler)(GalterixLogger.Severity.Error, module, message, code);
        }

        /// <summary>
        /// Report a fatal error to Galterix tester, that something which should not occur and worry developers, will occur without the need to test any condition. This will invoke <see cref="FailedConditionHandler"/> or if it equals to null then <see cref="DefaultFailedConditionHandler"/>.
        /// </summary>
        /// <param name="module">The module in which the fatal error was detected</param>
        /// <param name="message">The message of fatal error</param>
        /// <param name="code">The code specifying the exact location where galterix tester was called. Useful to be specified with unique numbers, i.e. different codes for different condition</param>
        public static void ReportFatal(string module, string message, int? code = null)
        {
            (FailedConditionHandler ?? DefaultFailedConditionHandler)(GalterixLogger.Severity.Fatal, module, message, code);
        }

        /// <summary>
        /// This is Galterix Tester's default failed condition handler.
        /// </summary>
        public static readonly TestFailedConditionHandler DefaultFailedConditionHandler = (severity, module, message, code) =>
        {
            // Only a null code is left out; 0 is still appended. For example, module "Inventory"
            // with code 42 gives "Inventory-42", and with no code gives "Inventory".
            string fullModuleIdentification = code == null ? module : $"{module}-{code}";

            // Logging comes before the toaster and the throw, so even a Fatal report leaves a log
            // entry.
            GalterixLogger.Log(severity, fullModuleIdentification, message, null);

            // This relies on the Severity ordering, so Error and every level above it qualify. The
            // toaster is only shown in debug builds while playing, so edit-mode calls never try to
            // create UI.
            if (severity >= GalterixLogger.Severity.Error && GalterixLogger.IsDebugBuild && Application.isPlaying)
            {
                /* Show toaster for detection of critical in-Game bug */
                ToasterController.InstantiateToaster(fullModuleIdentification, message, true, true, ToasterController.Anchor.TopLeft);
            }

            // Fatal and above throw, and the exception travels out of Test or ReportFatal to the
            // caller. A custom FailedConditionHandler replaces this step, so it decides whether a
            // fatal report stops execution.
            if (severity >= GalterixLogger.Severity.Fatal)
            {
                /* Chuck an Exception in case of detection of fatal in-Game bug which would never occur during the Game regular behaviour */
                throw new Exception($"{fullModuleIdentification} - {message}");
            }
        };

        /// <summary>
        /// TestFailedConditionHandler delegate allows to provide your own ways on how to handle failed condition in GalterixTester.Test(...) methods.
        /// </summary>
        /// <param name="severity">The failed test severity level</param>
        /// <param name="module">The unique identification where GalterixTester was called.</param>
        /// <param name="message">The message of critical error providing more details why test failed</param>
        /// <param name="code">The code specifying the exact location where galterix tester was called. Useful to be specified with unique numbers, i.e. different codes for different condition</param>
        public delegate void TestFailedConditionHandler(GalterixLogger.Severity severity, string module, string message, int? code);
    }
}
