using System;

namespace CalmeVel {
  /// <summary>
  /// Error reporting. SignalError stops the caller with an exception; SignalErrorContinue only
  /// reports on standard error and lets the caller go on.
  /// </summary>
  public static class Debug {
    public static void SignalError(string Message) {
      throw new Exception(Message);
    }

    public static void SignalError(string Message, string Detail) {
      throw new Exception(Message + " " + Detail);
    }

    public static void SignalErrorContinue(string Message) {
      Console.Error.WriteLine(Message);
    }

    public static void SignalErrorContinue(string Message, string Detail) {
      Console.Error.WriteLine(Message + " " + Detail);
    }
  }
}
