namespace CalmeVel
{
    /// <summary>
    /// The kind of text a module or a hyperlink leads to: Vsn a Bible version, Grk and Heb the
    /// lexicons, Nts notes, Tpc topics, Img pictures, SMP and MMP sound and other media, WE a
    /// dictionary word entry, Doc a book, Rpt a report and Tbl a table.
    /// </summary>
    public enum TNoteType
    {
        ntUndefined,
        Vsn,
        Grk,
        Heb,
        Nts,
        Tpc,
        Img,
        SMP,
        MMP,
        WE,
        Doc,
        Rpt,
        Tbl
    }
}
