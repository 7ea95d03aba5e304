/// <summary>
/// Implementers are told of a language change; the new code arrives untyped as object.
/// </summary>
public interface ILanguageChangedListener
{
    void OnLanguageChanged(object newlanguageCode);
}
