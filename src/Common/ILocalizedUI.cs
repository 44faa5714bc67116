// Interface optionnelle : les UI qui affichent des textes
// (boutons, labels, descriptions) peuvent l'implémenter pour
// rafraîchir leur contenu quand on change de langue dans les paramètres.
public interface ILocalizedUI
{
    /// <summary>
    /// This takes no language argument, so implementers must read the current language themselves.
    /// </summary>
    void RefreshLocalizedTexts();
}
