using System;

namespace SevenZip.CommandLineParser {
  /// <summary>
  /// Forms a command-line switch may take, such as bare, trailing minus, or trailing string or
  /// char.
  /// </summary>
  public enum SwitchType {
    Simple,
    PostMinus,
    LimitedPostString,
    UnLimitedPostString,
    PostChar
  }
}

namespace SevenZip {
  /// <summary>
  /// The ICodeProgress interface specifies the methods used to control (actual/total) progress
  /// operations - for example, to display progress bars or update progressive status messages.
  /// </summary>
  public interface ICodeProgress {
    /// <summary>
    /// Callback progress method.
    /// </summary>
    /// <param name="inSize">The size of the input data processed.
    /// When known, is the size of data remaining to process, otherwise the amount completed so far.
    /// -1 means unknown.</param>
    /// <param name="outSize">The size of resulting data.  
    /// When known, the total size of the data to be processed, otherwise the amount completed so far.
    /// -1 means unknown.</param>
    void SetProgress(Int64 inSize, Int64 outSize);
  };

  /// <summary>
  /// Coder properties interface.
  /// </summary>
  public interface ISetCoderProperties {
    /// <summary>
    /// propIDs and properties are paired by index, so both arrays should be the same length.
    /// </summary>
    void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
  };

  public interface ISetDecoderProperties {
    /// <summary>
    /// Takes the raw property bytes as written by WriteCoderProperties.
    /// </summary>
    void SetDecoderProperties(Byte[] properties);
  };

  public interface IWriteCoderProperties {
    /// <summary>
    /// Writes the coder's properties to outStream so a decoder can be set up from them later.
    /// </summary>
    void WriteCoderProperties(System.IO.Stream outStream);
  }
}
