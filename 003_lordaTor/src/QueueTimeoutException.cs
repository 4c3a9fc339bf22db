using System;

namespace lordaTor
{
	/// <summary>  
	/// define a exception, thrown when timeout
	/// </summary>
	public class QueueTimeoutException : Exception 
	{
        #region Constructor

        /// <summary>
        /// Constructor function
        /// </summary>
        public QueueTimeoutException():base("Queue method timed out on wait.") 
        {}

        #endregion
	}
}
