/*
 * A single hook for passing caught exceptions to a handler.
 */
namespace ZENVELOR.WPFControls.ViewModel
{
    using System;

    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
}
