namespace SwarmKit.ModMenu.Models
{
    /// <summary>
    /// Nature de l'editeur associe a un parametre expose par un mod.
    /// </summary>
    public enum EditorKind
    {
        /// <summary>Interrupteur oui/non.</summary>
        Toggle,
        /// <summary>Nombre libre (entier ou flottant) sans plage definie.</summary>
        Number,
        /// <summary>Nombre borne : barre coulissante plus valeur visible.</summary>
        Slider,
        /// <summary>Choix parmi les valeurs d'une enum systeme.</summary>
        Enumeration,
        /// <summary>Choix parmi une liste de valeurs fournie par le mod.</summary>
        Choice,
        /// <summary>Assignation d'une touche du clavier.</summary>
        Key,
        /// <summary>Texte ou type non editables : affichage seul.</summary>
        ReadOnly
    }
}
