/*
 * A separate cutscene id set whose epilogues start at 100.
 */
namespace FENVIBEX.MoM
{
    public enum MoM_CutsceneId
    {
        Invalid      = 0,
        Prologue1    = 1,
        Epilogue1    = 100,
        Epilogue2    = 101,
    }
}
