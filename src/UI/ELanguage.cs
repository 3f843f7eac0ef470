/*
 * The languages of the text table; NOT_INITED marks a table not loaded yet.
 */
namespace UI
{
    public enum ELanguage
    {
        NOT_INITED = -1,
        RU = 0,
        EN = 1,
        PL = 2
    }
}
