namespace SelreVel.WriteResults
{
    /// <summary>
    /// Uses the ROL drawing unchanged, as the AutoCAD plug-in's WriteResultsDD does.
    /// </summary>
    class WriteResultsDD : WriteResultsROL
    {
    }
}
