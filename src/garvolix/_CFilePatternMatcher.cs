namespace garvolix {
    // The garvolix native pattern matcher, named by Module.cs and MFindFilesByPatternAndSig.m_pFPM.
    // Here MFindFilesByPatternAndSig matches in managed code, so only the type is declared.
    public struct _CFilePatternMatcher {
        public struct Pattern { }
    }
}
