/*
 * Registers hidden preference entries whose stored value is forced back to a release value right
 * after creation, so a value loaded from the saved file never survives registration. The short
 * overload passes its single value as the release value to the full one.
 */
using MelonLoader;

/// <summary>
/// Paramètres de développement : inscrits comme entrées cachées, sans écriture de la
/// valeur par défaut dans le CFG, et remis à la valeur de publication dès l'inscription.
/// </summary>
internal static class DevPreferences
{
    /// <inheritdoc cref="CreateDevEntry{T}(MelonPreferences_Category, string, T, T, string)"/>
    public static MelonPreferences_Entry<T> CreateDevEntry<T>(
        this MelonPreferences_Category category, string identifier, T value, string description = null)
        => CreateDevEntry(category, identifier, value, value, description);

    /// <param name="value">Valeur de développement.</param>
    /// <param name="release">Valeur de publication, inscrite et appliquée à l'entrée.</param>
    public static MelonPreferences_Entry<T> CreateDevEntry<T>(
        this MelonPreferences_Category category, string identifier, T value, T release, string description = null)
    {
        MelonPreferences_Entry<T> entry = category.CreateEntry(identifier, release, description: description, is_hidden: true, dont_save_default: true);

        // Assigning after creation overwrites any value read from the saved preferences, so the
        // entry always starts at the release value.
        entry.Value = release;       // remet à plat la valeur persistée
        return entry;
    }
}
