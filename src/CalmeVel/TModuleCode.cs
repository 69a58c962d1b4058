namespace CalmeVel {
  /// <summary>
  /// The kind of a module, as named on the first line of its version file. DBConfiguration stores
  /// it in Bible.Ini as a number.
  /// </summary>
  public enum TModuleCode : byte {
                                  mcBible,
                                  mcGreek,
                                  mcHebrew,
                                  mcNotes,
                                  mcTopics,
                                  mcBook,
                                  mcDictionary,
                                  mcXrefs,
                                 }
}
