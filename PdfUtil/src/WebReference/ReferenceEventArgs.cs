// The event arguments that Reference.cs names in its delegates; nothing raises those events.
namespace PdfUtil.WebReference {
    
    /// <summary>
    /// Carries only the error, cancel flag and caller state of AsyncCompletedEventArgs and no
    /// result, so a handler can learn only whether the call failed or was cancelled.
    /// </summary>
    public class getRandomCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// The constructor is internal, so only this assembly can create one, and each argument
        /// goes unchanged to the base class.
        /// </summary>
        internal getRandomCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Same shape as getRandomCompletedEventArgs, with no result payload.
    /// </summary>
    public class getSealImageServiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal getSealImageServiceCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Carries no login result; success shows only as a null Error with Cancelled false.
    /// </summary>
    public class loginServiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal loginServiceCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Like the other classes here, it holds only the base state and no data from the call.
    /// </summary>
    public class loginFirstStepCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal loginFirstStepCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Same base-only payload as loginFirstStepCompletedEventArgs.
    /// </summary>
    public class loginSecondStepCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal loginSecondStepCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Has no seal data; a handler sees only Error, Cancelled and UserState.
    /// </summary>
    public class getSealServiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal getSealServiceCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// No seal name is carried, only the completion state.
    /// </summary>
    public class getSealNameServiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal getSealNameServiceCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Holds base-only arguments, like its neighbours.
    /// </summary>
    public class getVerfyKeyServiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal getVerfyKeyServiceCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// No certificate result is carried here, only the completion state.
    /// </summary>
    public class getVerfyCertServiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal getVerfyCertServiceCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <summary>
    /// Completion state for the seal-log call, with no returned data.
    /// </summary>
    public class getAddSealLogServiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal getAddSealLogServiceCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
}
