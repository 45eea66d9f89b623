/*
 * Holds every user-facing string of the app in Russian and English and picks one variant on each
 * read. Each text is a static property or method that calls T with both variants, so nothing is
 * cached: the current UiLanguage is consulted at the moment of access. Apply turns the saved
 * language setting into a UiLanguage, or falls back to FromWindows, which asks kernel32 for the
 * Windows UI language and then the user's country. It raises LanguageChanged only when the value
 * really changes, and windows that copied strings into widgets earlier must re-read them then. The
 * formatted variants take counts, versions, names or times and build the sentence around them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using ShrimpNG.Updates;

namespace ShrimpNG.Services;

/// <summary>
/// Все тексты, которые видит пользователь, на двух языках.
///
/// Каждый текст задан сразу с обоими вариантами — `T("по-русски", "in English")`,
/// и язык выбирается в момент обращения к нему.
/// </summary>
public static class Texts
{
    /// <summary>Текущий язык текстов.</summary>
    public static UiLanguage Language { get; private set; } = UiLanguage.Russian;

    /// <summary>Показывать ли английский вариант текстов.</summary>
    public static bool IsEnglish => Language == UiLanguage.English;

    /// <summary>
    /// Вызывается, когда язык текстов сменился, чтобы окна перерисовали всё,
    /// что подставлено виджетам заранее готовыми строками.
    /// </summary>
    public static event EventHandler? LanguageChanged;

    /// <summary>Применяет выбор языка в разделе «Язык» настроек.</summary>
    public static void Apply(string setting)
    {
        // Only the exact lowercase strings "ru" and "en" select a fixed language. Every other
        // setting value defers to FromWindows, so the system choice is worked out again on each
        // Apply call rather than remembered.
        UiLanguage language = setting switch
        {
            "ru" => UiLanguage.Russian,
            "en" => UiLanguage.English,
            _ => FromWindows(),
        };
        // Returning early keeps LanguageChanged from firing on repeated Apply calls, for example
        // choosing Russian again while already Russian, so subscribers do not rebuild their
        // widgets for nothing. For the Windows option this compares the freshly detected language,
        // so the call changes nothing unless detection now gives a different answer.
        if (language == Language)
            return;
        // Language is assigned before the event is raised. Handlers re-read properties such as
        // Home or Connected and must already see the new value, or they would redraw in the old
        // language.
        Language = language;
        // The sender is null because the class is static. The null-conditional call does nothing
        // when no window has subscribed yet, and handlers run synchronously on the calling thread
        // before Apply returns.
        LanguageChanged?.Invoke(null, EventArgs.Empty);
    }

    // Страны, для которых показываем русский, даже если Windows не на русском.
    const int LangRussian = 0x19;
    /// <summary>
    /// Two-letter region codes, compared with HashSet's default ordinal and case-sensitive
    /// comparer, so the country name from Windows must match exactly, in upper case. Eleven codes
    /// are listed, and any other region, including an unknown one, leads to English unless the UI
    /// language check already chose Russian.
    /// </summary>
    static readonly HashSet<string> RussianCountries =
        new() { "RU", "BY", "KZ", "KG", "TJ", "UZ", "TM", "AM", "AZ", "MD", "UA" };

    /// <summary>
    /// Takes no arguments. The returned 16-bit language identifier is only masked and compared in
    /// FromWindows and is never stored.
    /// </summary>
    [DllImport("kernel32.dll")]
    static extern ushort GetUserDefaultUILanguage();

    /// <summary>
    /// CharSet.Unicode makes the call write UTF-16 characters into the managed char array, and
    /// [Out] has the marshaller copy the written buffer back into that array after the call.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    static extern int GetUserDefaultGeoName([Out] char[] geoName, int geoNameCount);

    /// <summary>
    /// Русский, когда Windows говорит на русском, либо когда страна пользователя русская,
    /// то есть задана в Windows как РФ или СНГ. В остальных случаях английский.
    /// </summary>
    public static UiLanguage FromWindows()
    {
        // Младшие 10 бит — основной язык интерфейса Windows.
        if ((GetUserDefaultUILanguage() & 0x3FF) == LangRussian)
            return UiLanguage.Russian;

        // Страна, заданная в Windows, двухбуквенным кодом; длина включает завершающий ноль.
        char[] geo = new char[16];
        // The array length of 16 is passed as the capacity in characters. The return value counts
        // the characters written, including the terminating null, so a country "KZ" gives 3 and a
        // failed call gives 0.
        int count = GetUserDefaultGeoName(geo, geo.Length);
        // Drops the terminator: a count of 3 yields new string(geo, 0, 2), the two letters. A
        // count of 0 or 1 means nothing usable was written, so the country becomes an empty
        // string, which is not in RussianCountries and therefore ends in English.
        string country = count > 1 ? new string(geo, 0, count - 1) : "";
        // Reached only when the UI language is not Russian, so the region alone decides. An
        // English-language Windows with region "UA" still returns Russian, while the same Windows
        // with region "DE" returns English.
        if (!RussianCountries.Contains(country))
            return UiLanguage.English;
        return UiLanguage.Russian;
    }

    /// <summary>Текст на текущем языке.</summary>
    public static string T(string ru, string en) => IsEnglish ? en : ru;

    // Обновления приложения.
    public static string AppUpdates => T("Обновления", "Updates");
    public static string AppUpdateChecking => T("Проверяем обновления…", "Checking for updates…");
    public static string AppUpdateLatest => T("У вас последняя версия", "You have the latest version");
    public static string AppUpdateNeverChecked => T("Ещё не проверялось", "Not checked yet");
    public static string AppUpdateCheckFailed => T("Не удалось проверить обновления", "Couldn't check for updates");
    public static string AppUpdateCheckFailedDetail => T("Нет связи с updates.example. Попробуйте позже.", "No connection to updates.example. Try again later.");
    public static string AppUpdateReady => T("Готово к установке", "Ready to install");
    public static string AppUpdateInstalling => T("Устанавливаем…", "Installing…");
    public static string AppUpdateFailed => T("Не удалось обновить", "Couldn't update");
    public static string AppUpdateCheck => T("Проверить", "Check now");
    public static string AppUpdateRetry => T("Повторить", "Try again");
    public static string AppUpdateDownload => T("Скачать и установить", "Download and install");
    public static string AppUpdateInstall => T("Установить", "Install");
    /// <summary>
    /// Shares its Russian word with Settings but has a different English word, so the two
    /// properties are not interchangeable.
    /// </summary>
    public static string AppUpdateOptions => T("Настройки", "Options");
    public static string AppUpdateHistory => T("История изменений", "Changelog");
    public static string AppUpdateAutoCheck => T("Проверять автоматически", "Check automatically");
    public static string AppUpdateAutoCheckHint => T("Раз в день", "Once a day");
    public static string AppUpdateAutoDownload => T("Скачивать заранее", "Download in advance");
    public static string AppUpdateAutoDownloadHint => T("Чтобы обновление было готово сразу", "So the update is ready when you are");
    public static string AppUpdateBeta => T("Бета-версии", "Beta versions");
    public static string AppUpdateBetaHint => T("Получать новые версии раньше всех", "Get new versions before everyone else");
    public static string AppUpdateHistoryEmpty => T("История появится после первой проверки.", "The changelog appears after the first check.");
    public static string AppUpdateBadge => T("Новая версия", "New version");
    public static string AppUpdateInstalled => T("установлена", "installed");
    public static string AppUpdateNotifyText => T("Нажмите, чтобы посмотреть, что нового", "Tap to see what's new");
    public static string AppUpdateCorrupt => T("Скачанный файл повреждён", "The downloaded file is damaged");
    public static string AppUpdateInterrupted => T("Загрузка прервалась", "The download was interrupted");
    public static string AppUpdateMetered => T("Не скачивать по лимитному подключению", "Don’t download over metered connections");
    public static string AppUpdateInstallConfirm => T("Windows попросит подтвердить установку. Подключение будет прервано.", "Windows will ask you to confirm the installation. Your connection will be interrupted.");
    public static string AppUpdateSignatureFailed => T("Не удалось проверить подпись обновления.", "Couldn’t verify the update signature.");
    public static string AppUpdateUnsupported => T("Нет обновления для этой сборки", "No update is available for this build");
    public static string AppUpdateOk => T("ОК", "OK");

    /// <summary>
    /// The Version is interpolated with its own ToString, so the text shows as many components as
    /// the object holds, such as 1.4 or 1.4.2. Both interpolated variants are built before T picks
    /// one, and only the chosen string is returned.
    /// </summary>
    internal static string AppUpdateAvailable(Version version) => T($"Доступна версия {version}", $"Version {version} is available");
    internal static string AppUpdateReadyDetail(Version version) => T($"Версия {version} скачана и проверена", $"Version {version} is downloaded and checked");
    internal static string AppUpdateNotifyReady(Version version) => T($"ShrimpNG {version} готова к установке", $"ShrimpNG {version} is ready to install");
    internal static string AppUpdateWhatsNew(Version version) => T($"Что нового в {version}", $"What's new in {version}");
    /// <summary>
    /// percent is printed exactly as given, with no clamping or rounding here, so the caller must
    /// pass the number it wants shown.
    /// </summary>
    internal static string AppUpdateDownloading(int percent) => T($"Загрузка… {percent}%", $"Downloading… {percent}%");
    /// <summary>
    /// done and total arrive as ready-made strings and are only joined with the language's word for
    /// "of": "12 MB" and "40 MB" become "12 MB of 40 MB".
    /// </summary>
    internal static string AppUpdateProgress(string done, string total) => T($"{done} из {total}", $"{done} of {total}");
    /// <summary>
    /// status is the numeric HTTP status code placed into the sentence, so 503 gives "The update
    /// server answered with error 503. Try again later."
    /// </summary>
    internal static string AppUpdateHttpError(int status) => T($"Сервер обновлений ответил ошибкой {status}. Попробуйте позже.", $"The update server answered with error {status}. Try again later.");
    /// <summary>
    /// reason comes first and is followed by a period, so it should be passed without its own
    /// trailing period, or the text would show two.
    /// </summary>
    internal static string AppUpdateFailedDetail(string reason) => T($"{reason}. Попробуйте ещё раз или скачайте приложение с сайта.", $"{reason}. Try again, or download the app from the website.");

    /// <summary>
    /// Turns the time of the last update check into a status line. A null value means no check has
    /// happened yet.
    /// </summary>
    internal static string AppUpdateLastChecked(DateTimeOffset? checkedAt)
    {
        // The property pattern `{ } c` both tests the nullable for a value and unwraps it into c.
        // The null case returns the fixed "not checked yet" text without any formatting.
        if (checkedAt is not { } c)
            return AppUpdateNeverChecked;
        // The moment goes to Wording.When as milliseconds since the Unix epoch.
        // ToUnixTimeMilliseconds works from the UTC instant, so the offset stored in checkedAt
        // does not change the number.
        string when = Wording.When(c.ToUnixTimeMilliseconds());
        // when is computed once and shared by both variants, which differ only in the prefix word
        // placed in front of it.
        return T("Проверено " + when, "Checked " + when);
    }

    /// <summary>Дата выхода в коротком формате выбранного языка.</summary>
    internal static string AppUpdateReleaseDate(DateOnly date) => date.ToString("d", CultureInfo.GetCultureInfo(IsEnglish ? "en-US" : "ru-RU"));

    /// <summary>Описание выпуска на выбранном языке, а если его нет — на другом.</summary>
    internal static IReadOnlyList<string> AppUpdateNotes(UpdateRelease release)
    {
        // lang is the preferred key and fallback is the other one. Both are the lowercase codes
        // used as keys of release.Notes.
        string lang = IsEnglish ? "en" : "ru";
        string fallback = IsEnglish ? "ru" : "en";
        // The preferred list wins only if it exists and has at least one line, so an empty list
        // counts as missing. A release with an empty "en" list and a filled "ru" list shows the
        // Russian notes to English users.
        if (release.Notes.TryGetValue(lang, out IReadOnlyList<string>? notes) && notes.Count > 0)
            return notes;
        // The fallback list is returned as found, even when it is empty. If neither key exists,
        // the collection expression gives an empty list, so callers never receive null from this
        // method.
        return release.Notes.TryGetValue(fallback, out IReadOnlyList<string>? other) ? other : [];
    }

    public static string Home => T("Главная", "Home");
    public static string Subscriptions => T("Подписки", "Subscriptions");
    public static string Rules => T("Правила", "Rules");
    public static string Settings => T("Настройки", "Settings");

    /// <summary>
    /// Connected is also the first part of ConnectedIn, so the plain status and the button caption
    /// use the same word.
    /// </summary>
    public static string Connected => T("Подключено", "Connected");
    public static string NotConnected => T("Не подключено", "Not connected");
    public static string NoCore => T("Нет связи с ядром", "No connection to the core");
    public static string NoCoreShrimp => T("Нет связи с ядром ShrimpNG", "No connection to the ShrimpNG core");
    public static string NoService => T("Нет связи со службой", "No connection to the service");
    public static string Connect => T("Подключить", "Connect");
    public static string Disconnect => T("Отключить", "Disconnect");
    /// <summary>
    /// Also the display name of ConnectionMode.Proxy in ModeName, so changing it also changes the
    /// main button caption and the tray text.
    /// </summary>
    public static string ProxyOnly => T("Только прокси", "Proxy only");

    /// <summary>
    /// Only ConnectionMode.Proxy gets a translated name. Every other mode value is shown as the
    /// fixed word "VPN" in both languages.
    /// </summary>
    public static string ModeName(ConnectionMode mode) => mode == ConnectionMode.Proxy ? ProxyOnly : "VPN";

    /// <summary>Подпись кнопки, когда подключение идёт: по ней видно и режим.</summary>
    public static string ConnectedIn(ConnectionMode mode) => Connected + " · " + ModeName(mode);
    /// <summary>
    /// message is appended untranslated after the prefix, so the error text appears in whatever
    /// language it came in.
    /// </summary>
    public static string SystemProxyError(string message) => T("Системный прокси: ", "System proxy: ") + message;
    /// <summary>
    /// Reuses ModeName, so the tray tooltip and the main button name the mode the same way, for
    /// example "ShrimpNG — connected · VPN".
    /// </summary>
    public static string TrayConnected(ConnectionMode mode) => T("ShrimpNG — подключено · ", "ShrimpNG — connected · ") + ModeName(mode);
    public static string TrayNotConnected => T("ShrimpNG — не подключено", "ShrimpNG — not connected");
    public static string TrayNoService => T("ShrimpNG — нет связи со службой", "ShrimpNG — no connection to the service");
    /// <summary>
    /// name is the server's display name, appended unchanged after the label.
    /// </summary>
    public static string TrayServer(string name) => T("Сервер: ", "Server: ") + name;

    public static string ChooseServer => T("Выбрать сервер", "Choose a server");
    public static string OpenApp => T("Открыть ShrimpNG", "Open ShrimpNG");
    public static string Exit => T("Выход", "Exit");

    public static string CheckPing => T("Проверить пинг", "Check ping");
    public static string Ping => T("Пинг", "Ping");
    public static string AllSubscriptions => T("Все подписки", "All subscriptions");
    public static string Mode => T("Режим", "Mode");
    public static string VpnHint => T("Весь трафик компьютера", "All of the computer's traffic");
    public static string ProxyOnlyHint => T("Браузеры и программы с системным прокси", "Browsers and programs that use the system proxy");
    public static string Routing => T("Маршрутизация", "Routing");
    public static string OverSubscriptionRules => T("Поверх правил подписки этого сервера", "On top of this server's subscription rules");
    public static string CoreNotRunning => T("Ядро ShrimpNG не запущено", "The ShrimpNG core is not running");
    public static string ConnectFailed => T("Не удалось подключиться", "Couldn't connect");
    public static string ClickToConnect => T("Нажмите, чтобы подключиться", "Click to connect");
    public static string NoServer => T("Сервер не выбран", "No server selected");
    public static string AddSubscriptionThere => T("Добавьте подписку на странице «Подписки»", "Add a subscription on the Subscriptions page");
    public static string ChooseServerThere => T("Выберите сервер на странице «Подписки»", "Choose a server on the Subscriptions page");

    // Цепочка из двух серверов. Подсказки к отметкам на строке сервера.
    public static string ChainEntrySet => T("Сделать входом цепочки", "Make this the chain entry");
    public static string ChainEntryUnset => T("Убрать вход цепочки", "Stop entering the chain here");
    public static string ChainRoleEntry => T("вход цепочки", "chain entry");
    public static string ChainRoleExit => T("выход", "exit");
    /// <summary>
    /// name is the entry server's display name, inserted verbatim into both variants.
    /// </summary>
    public static string ChainHubEntry(string name) => T("Вход через " + name, "Entry through " + name);
    public static string ChainOff => T("Выключить цепочку", "Turn the chain off");

    /// <summary>Почему цепочка не используется.</summary>
    public static string ChainSkip(ShrimpNG.Core.V1.ChainSkip skip, string protocol) => skip switch
    {
        ShrimpNG.Core.V1.ChainSkip.Same => T(
            "Цепочка не используется: выбран сам сервер входа",
            "Chain not used: the selected server is the entry itself"),
        ShrimpNG.Core.V1.ChainSkip.ExitProtocol => T(
            "Цепочка не используется: " + protocol + " нельзя пустить через другой сервер",
            "Chain not used: " + protocol + " cannot go through another server"),
        ShrimpNG.Core.V1.ChainSkip.ExitNoProxy => T(
            "Цепочка не используется: у выбранного сервера нет прокси",
            "Chain not used: the selected server has no proxy"),
        ShrimpNG.Core.V1.ChainSkip.EntryNoProxy => T(
            "Цепочка не используется: у сервера входа нет прокси",
            "Chain not used: the entry server has no proxy"),
        ShrimpNG.Core.V1.ChainSkip.EntryGone => T(
            "Цепочка не используется: сервера входа больше нет в списке",
            "Chain not used: the entry server is no longer in the list"),
        _ => "",
    };

    // Первый запуск и буфер обмена.
    public static string FirstRunTitle => T("Добавьте подписку", "Add a subscription");
    public static string FirstRunHint => T("Вставьте ссылку от вашего провайдера: адрес подписки https://… или ссылку на сервер vless://, vmess://, trojan://", "Paste a link from your provider: a subscription address https://… or a server link vless://, vmess://, trojan://");
    public static string LinkPlaceholder => T("https://… или vless://…", "https://… or vless://…");
    public static string FirstRunMore => T("Ещё можно отсканировать QR-код с экрана или открыть файл — кнопка «Добавить» на странице «Подписки».", "You can also scan a QR code on the screen or open a file with the Add button on the Subscriptions page.");
    public static string ClipboardHasSubscription => T("В буфере обмена есть ссылка на подписку", "The clipboard has a subscription link");
    public static string ClipboardHasServer => T("В буфере обмена есть ссылка на сервер", "The clipboard has a server link");
    public static string ClipboardHasServers => T("В буфере обмена есть ссылки на серверы", "The clipboard has server links");
    public static string AddIt => T("Добавить её", "Add it");
    public static string AddThem => T("Добавить их", "Add them");

    // Готовые наборы маршрутизации.
    public static string PresetAll => T("Всё через прокси", "Everything through the proxy");
    public static string PresetAllHint => T("Весь трафик идёт через прокси", "All traffic goes through the proxy");
    public static string PresetRussiaDirect => T("Российские сервисы напрямую", "Russian services direct");
    public static string PresetRussiaDirectHint => T("Яндекс, ВК, Сбер, Т-Банк и другие — в обход прокси", "Yandex, VK, Sber, T-Bank and others — bypass the proxy");
    public static string PresetForeignViaProxy => T("Зарубежные сервисы через VPN", "Foreign services via VPN");
    public static string PresetForeignViaProxyHint => T("YouTube, Telegram, Discord и другие — через прокси, остальное напрямую", "YouTube, Telegram, Discord and others — through the proxy, everything else direct");
    public static string PresetSelectedViaProxy => T("Только выбранные сайты через прокси", "Only selected sites through the proxy");
    public static string PresetSelectedViaProxyHint => T("Остальное — напрямую", "Everything else goes direct");

    // Подписки и серверы.
    public static string Add => T("Добавить", "Add");
    public static string Update => T("Обновить", "Update");
    public static string UpdateSubscriptionsNow => T("Обновить подписки", "Update subscriptions");
    public static string PasteFromClipboard => T("Вставить из буфера обмена", "Paste from the clipboard");
    public static string SubscriptionByUrlMenu => T("Подписка по адресу…", "Subscription by URL…");
    public static string QrFromScreen => T("QR-код с экрана", "QR code from the screen");
    public static string FromFile => T("Из файла…", "From a file…");
    public static string SearchServer => T("Поиск сервера", "Search servers");
    public static string NoSubscriptions => T("Подписок пока нет", "No subscriptions yet");
    public static string NoSubscriptionsHint => T("Добавьте подписку по адресу от вашего провайдера", "Add a subscription using the URL from your provider");
    public static string More => T("Ещё", "More options");
    public static string DeleteServer => T("Удалить сервер", "Delete server");
    public static string DeleteSubscription => T("Удалить подписку", "Delete subscription");
    public static string DeleteAll => T("Удалить все", "Delete all");
    public static string Delete => T("Удалить", "Delete");
    public static string Cancel => T("Отмена", "Cancel");
    public static string AddedByHand => T("Добавлены вручную", "Added manually");
    /// <summary>
    /// reason is appended untranslated after the prefix.
    /// </summary>
    public static string NotUpdated(string reason) => T("Не обновилась: ", "Not updated: ") + reason;
    public static string NotAllUpdated => T("Не все подписки обновились", "Not all subscriptions were updated");
    public static string SubscriptionByUrl => T("Подписка по адресу", "Subscription by URL");
    public static string SubscriptionAdded => T("Подписка добавлена", "Subscription added");
    public static string FileUnreadable => T("Не удалось прочитать файл", "Couldn't read the file");
    public static string FileTooLarge => T("Файл слишком большой", "The file is too large");
    /// <summary>
    /// The 3 MB figure here is text only and nothing in this class enforces it, so changing a size
    /// limit elsewhere needs a matching edit to this sentence.
    /// </summary>
    public static string FileTooLargeHint => T("Нужен текстовый файл до 3 МБ", "A text file up to 3 MB is needed");
    public static string QrNotFound => T("QR-код на экране не найден", "No QR code found on the screen");
    public static string QrNotFoundHint => T("Откройте его в другом окне так, чтобы он был виден целиком: на время снимка окно ShrimpNG прячется", "Open it in another window so that all of it is visible: the ShrimpNG window hides while the screen is captured");
    public static string DeleteServerQuestion => T("Удалить сервер?", "Delete server?");
    /// <summary>
    /// Russian wraps the name in «» and English in curly quotes. The name itself is not shortened
    /// or escaped, so a long name makes a long sentence.
    /// </summary>
    public static string ServerWillGo(string name) => T("«" + name + "» пропадёт из списка.", "“" + name + "” will be removed from the list.");
    public static string DeleteAddedByHandQuestion => T("Удалить все серверы, добавленные вручную?", "Delete all servers added manually?");

    /// <summary>
    /// Does not use T because the two languages need different grammar. English puts
    /// Wording.Servers(n) before a fixed verb phrase, while Russian also picks the verb form by n
    /// through Wording.Plural, passing three forms of which the second and third are the same. Only
    /// the chosen branch is evaluated, unlike T, where both arguments are computed first.
    /// </summary>
    public static string ServersWillGo(int n) => IsEnglish
        ? Wording.Servers(n) + " will be removed from the list."
        : Wording.Servers(n) + " " + Wording.Plural(n, "пропадёт", "пропадут", "пропадут") + " из списка.";

    public static string DeleteSubscriptionQuestion => T("Удалить подписку?", "Delete subscription?");
    public static string SubscriptionWillGo(string name) => T("«" + name + "» и её серверы пропадут из списка.", "“" + name + "” and its servers will be removed from the list.");
    public static string NoLinksInFile => T("В файле нет ссылок", "No links in the file");
    public static string NoLinksInFileHint => T("Нужен текстовый файл со ссылками на серверы или адресом подписки", "A text file with server links or a subscription address is needed");
    public static string NotALink => T("Это не ссылка", "This is not a link");
    public static string NotALinkHint => T("Нужен адрес подписки (https://…) или ссылка на сервер (vless://, vmess://, trojan://…)", "A subscription address (https://…) or a server link (vless://, vmess://, trojan://…) is needed");
    public static string NoLinksInQr => T("В QR-коде нет ссылок", "No links in the QR code");
    public static string NoLinksInQrHint => T("Нужен QR-код с адресом подписки или ссылкой на сервер", "A QR code with a subscription address or a server link is needed");
    public static string NoLinksInClipboard => T("В буфере обмена нет ссылок", "No links in the clipboard");
    public static string NoLinksInClipboardHint => T("Скопируйте адрес подписки (https://…) или ссылку на сервер (vless://, vmess://, trojan://…)", "Copy a subscription address (https://…) or a server link (vless://, vmess://, trojan://…)");
    public static string ServerAdded => T("Сервер добавлен", "Server added");
    /// <summary>
    /// n is printed with int.ToString under the current culture, which adds no digit grouping, so
    /// 1200 shows as "1200". This title and ServersAddedLine differ only in the Russian word order.
    /// </summary>
    public static string ServersAddedTitle(int n) => T("Добавлено серверов: ", "Servers added: ") + n.ToString();
    public static string ServersAddedHint => T("Они в группе «Добавлены вручную»", "They are in the “Added manually” group");
    public static string ServersAddedLine(int n) => T("Серверов добавлено: ", "Servers added: ") + n.ToString();
    public static string Added => T("Добавлено", "Added");
    public static string SubscriptionsNotAdded => T("Подписки не добавлены", "Subscriptions not added");
    public static string NotAllAdded => T("Добавлено не всё", "Not everything was added");
    /// <summary>
    /// With a subscription name the line reads "Subscription name: what". The overload below drops
    /// the name. The lowercase texts AlreadyAdded, NotDownloaded and NoUsableServers are worded to
    /// follow the colon.
    /// </summary>
    public static string SubscriptionLine(string name, string what) => T("Подписка " + name + ": " + what, "Subscription " + name + ": " + what);
    public static string SubscriptionLine(string what) => T("Подписка: " + what, "Subscription: " + what);
    public static string AlreadyAdded => T("уже добавлена", "already added");
    /// <summary>
    /// reason goes inside parentheses within the sentence, so "timeout" gives "couldn't download
    /// (timeout)".
    /// </summary>
    public static string NotDownloaded(string reason) => T("не удалось загрузить (" + reason + ")", "couldn't download (" + reason + ")");
    public static string NoUsableServers => T("нет серверов, которые поддерживает приложение", "no servers this app supports");
    public static string SubscriptionAlreadyAdded => T("Эта подписка уже добавлена", "This subscription has already been added");
    public static string NotASubscriptionAddress => T("Это не адрес подписки: нужен адрес, начинающийся с http:// или https://", "This is not a subscription address: it has to start with http:// or https://");
    public static string SubscriptionHasNoServers => T("В подписке нет серверов, которые поддерживает приложение", "The subscription has no servers this app supports");
    public static string SubscriptionNotDownloaded(string reason) => T("Не удалось загрузить подписку: ", "Couldn't download the subscription: ") + reason;

    // Правила.
    public static string Simple => T("Простые", "Simple");
    public static string Expert => T("Продвинутые", "Advanced");
    public static string HowToRoute => T("Как направлять трафик?", "How should traffic be routed?");
    public static string NothingChosen => T("Пока ничего не выбрано — весь трафик идёт через прокси.", "Nothing chosen yet — all traffic goes through the proxy.");
    public static string EntryPlaceholder => T("Сайт, geosite:/geoip:-тег или программа (steam.exe)", "Site, geosite:/geoip: tag or program (steam.exe)");
    public static string Services => T("Сервисы", "Services");
    public static string CountriesByIp => T("Страны (по IP-адресу)", "Countries (by IP address)");
    public static string ServerOwnRules(string name) => T("У сервера «" + name + "» свои правила из подписки. Выбор ниже применяется поверх них: ваши записи срабатывают первыми.", "The server “" + name + "” has its own rules from the subscription. The choice below applies on top of them: your entries match first.");
    public static string AlwaysDirect => T("Всегда напрямую", "Always direct");
    public static string AlwaysDirectHint => T("Эти сайты и программы идут в обход прокси.", "These sites and programs bypass the proxy.");
    public static string AlsoDirectHint => T("Вместе с российскими сервисами в обход прокси идут и эти сайты и программы.", "These sites and programs bypass the proxy too, along with the Russian services.");
    public static string AlsoViaProxy => T("Ещё через прокси", "Also through the proxy");
    public static string AlsoViaProxyHint => T("Кроме YouTube, Telegram и других сервисов через прокси идут и эти сайты и программы.", "Besides YouTube, Telegram and other services, these sites and programs go through the proxy too.");
    public static string ViaProxy => T("Через прокси", "Through the proxy");
    public static string ViaProxyHint => T("Только эти сайты и программы идут через прокси, остальное — напрямую.", "Only these sites and programs go through the proxy, everything else goes direct.");
    public static string Program(string name) => T("Программа: ", "Program: ") + name;
    public static string Remove => T("Убрать", "Remove");
    /// <summary>
    /// entry is echoed back exactly as typed, inside quotes, so the user sees which text was
    /// rejected.
    /// </summary>
    public static string NoSuchCode(string entry) => T("Не получилось добавить «" + entry + "»: такого кода нет в файлах маршрутизации.", "Couldn't add “" + entry + "”: the routing files have no such code.");
    /// <summary>
    /// Like NoSuchCode, entry is inserted unchanged. The sentence lists the kinds of entry the rule
    /// field accepts.
    /// </summary>
    public static string BadEntry(string entry) => T("Не получилось добавить «" + entry + "». Подходят сайт (example.com), IP-адрес или сеть, код geosite: или geoip: и программа (steam.exe).", "Couldn't add “" + entry + "”. Use a site (example.com), an IP address or network, a geosite: or geoip: code, or a program (steam.exe).");
    public static string SaveFailed => T("Не удалось сохранить", "Couldn't save");
    public static string RulesOrder => T("Правила проверяются сверху вниз, срабатывает первое подходящее. Перетаскивайте, чтобы поменять порядок. Нажмите на правило, чтобы изменить его.", "Rules are checked from top to bottom; the first match wins. Drag to reorder. Click a rule to edit it.");
    public static string NoRulesYet => T("Правил пока нет.", "No rules yet.");
    public static string RuleServerGone(string name) => T("Сервера «" + name + "» больше нет в подписке — правило ведёт через текущий сервер", "The server «" + name + "» is no longer in the subscription; the rule goes through the current server");
    public static string ViaCurrentServer => T("Через текущий сервер", "Through the current server");
    public static string Direct => T("Напрямую", "Direct");
    public static string Block => T("Заблокировать", "Block");
    public static string EverythingElse => T("Всё остальное", "Everything else");
    public static string AddRule => T("Добавить правило", "Add rule");
    public static string NewRule => T("Новое правило", "New rule");
    public static string RuleTitle => T("Правило", "Rule");
    public static string RuleName => T("Название (необязательно)", "Name (optional)");
    public static string RuleNamePlaceholder => T("Например, «Игры»", "For example, “Games”");
    public static string SitesAndAddresses => T("Сайты и IP-адреса", "Sites and IP addresses");
    public static string SitesPlaceholder => T("Сайт, IP, подсеть, geosite: или geoip:", "Site, IP, subnet, geosite: or geoip:");
    public static string Programs => T("Программы", "Programs");
    public static string ChooseRunning => T("Выбрать из запущенных…", "Choose from running…");
    public static string ChooseFile => T("Указать файл…", "Choose a file…");
    public static string RuleAnyMatches => T("Правило срабатывает, если подходит хотя бы что-то одно: сайт, адрес или программа.", "The rule applies when any one of them matches: a site, an address or a program.");
    public static string RuleMore => T("Дополнительно: порт, сеть, протокол", "More: port, network, protocol");
    public static string Port => T("Порт", "Port");
    public static string Network => T("Сеть", "Network");
    public static string Protocol => T("Протокол", "Protocol");
    public static string TcpAndUdp => T("TCP и UDP", "TCP and UDP");
    public static string RuleMoreHint => T("Если заполнено, правило срабатывает только при совпадении и этих условий.", "When filled in, these must match too.");
    public static string SendTo => T("Куда направить", "Send to");
    /// <summary>
    /// name comes first and is followed by a dash and the reason it cannot be chosen.
    /// </summary>
    public static string NotForRules(string name) => T(name + " — нельзя выбрать для правила", name + " — not available for rules");
    public static string Save => T("Сохранить", "Save");
    public static string RunningPrograms => T("Запущенные программы", "Running programs");
    public static string Search => T("Поиск", "Search");
    /// <summary>
    /// n follows a middle dot, so 7 gives "Programs with windows · 7".
    /// </summary>
    public static string ProgramsWithWindows(int n) => T($"Программы с окнами · {n}", $"Programs with windows · {n}");
    public static string ShowBackground => T("Показать фоновые", "Show background ones");
    public static string ProgramFileHint => T("В правило попадёт имя файла, например steam.exe — оно сработает, откуда бы программа ни была запущена.", "The rule gets the file name, for example steam.exe; it matches wherever the program runs from.");
    /// <summary>
    /// n is shown in parentheses, so 3 gives "Add (3)". Zero is not treated specially and shows as
    /// "Add (0)".
    /// </summary>
    public static string AddCount(int n) => T($"Добавить ({n})", $"Add ({n})");

    // Настройки.
    public static string Startup => T("Запуск", "Startup");
    public static string StartWithWindows => T("Запускать вместе с Windows", "Start with Windows");
    public static string StartWithWindowsHint => T("При входе в Windows ShrimpNG открывается свёрнутым в трей", "ShrimpNG starts minimised to the tray when you sign in to Windows");
    public static string ConnectAtStartup => T("Подключаться при запуске", "Connect at startup");
    public static string ConnectAtStartupHint => T("К последнему серверу в последнем режиме — VPN или «Только прокси». Если после обновления подписки этого сервера в ней нет — к первому серверу той же подписки", "To the last server in the last mode, VPN or Proxy only. If a subscription update removed that server, to the first server of the same subscription");
    public static string Connection => T("Подключение", "Connection");
    public static string DefaultMode => T("Режим по умолчанию", "Default mode");
    public static string DefaultModeHint => T("VPN направляет весь трафик компьютера", "VPN routes all of the computer's traffic");
    public static string UpdateSubscriptions => T("Обновлять подписки", "Update subscriptions");
    public static string UpdateHint => T("Сервера и правила провайдера", "The provider's servers and rules");
    public static string UpdateAutoHint => T("Как просит подписка, иначе раз в 3 часа", "As the subscription asks, otherwise every 3 hours");
    public static string UpdateAuto => T("Автоматически", "Automatically");
    public static string UpdateEvery12Hours => T("Каждые 12 часов", "Every 12 hours");
    public static string UpdateDaily => T("Раз в день", "Once a day");
    public static string UpdateManually => T("Вручную", "Manually");
    public static string SendHwid => T("Отправлять ID устройства (HWID)", "Send device ID (HWID)");
    public static string SendHwidHint => T("Автоматически отправлять X-HWID и заголовки устройства при обновлении подписок", "Automatically send X-HWID and device headers when updating subscriptions");
    public static string GeoFiles => T("Файлы geosite и geoip", "geosite and geoip files");
    public static string GeoFilesBuiltIn => T("Встроенные в приложение", "Built into the app");

    /// <summary>
    /// Converts the stored instant to the machine's local time zone before formatting. Fixed
    /// patterns with InvariantCulture give the same layout whatever the Windows locale: Russian
    /// uses day.month.year with a 24-hour clock, and English uses month/day/year with a 12-hour
    /// clock and the invariant AM/PM designator. A local 14:05 becomes "14:05" in Russian and "2:05
    /// PM" in English.
    /// </summary>
    public static string GeoUpdated(DateTimeOffset time) => T(
        "Обновлены " + time.ToLocalTime().ToString("dd.MM.yy HH:mm", CultureInfo.InvariantCulture),
        "Updated " + time.ToLocalTime().ToString("M/d/yy h:mm tt", CultureInfo.InvariantCulture));

    public static string GeoAutoUpdate => T("Обновлять автоматически", "Update automatically");
    public static string GeoAutoUpdateOn => T("Раз в сутки", "Once a day");
    public static string GeoAutoUpdateOff => T("Выключено", "Off");
    public static string GeoSource => T("Источник геофайлов", "Geo files source");
    public static string GeoFilesUpdated => T("Файлы обновлены", "Files updated");
    public static string GeoTakesEffectLater => T("Начнут действовать при следующем подключении.", "They take effect on the next connection.");
    public static string GeoUpToDate => T("Файлы уже свежие", "Files are up to date");
    public static string GeoUpToDateHint => T("На GitHub те же версии, что у вас.", "GitHub has the same versions as you.");
    public static string GeoCouldNotUpdate => T("Не удалось обновить", "Couldn't update");
    public static string GeoUnreachable => T("GitHub недоступен ни через подключение, ни напрямую.", "GitHub can't be reached through the connection or directly.");
    public static string GeoFileNotUpdated(string file) => T(file + " не обновлён", file + " not updated");
    /// <summary>
    /// codes arrives as one preformatted string. This method does not join, sort or count the
    /// codes.
    /// </summary>
    public static string GeoLacksCodes(string codes) => T("В новом файле нет кодов, которые используют правила: " + codes + ". Оставлен прежний файл.", "The new file lacks codes your rules use: " + codes + ". The old file stays.");
    public static string GeoNotGeoFile => T("Скачался не geo-файл — возможно, сеть подменила ответ. Оставлен прежний файл.", "The download isn't a geo file — the network may have replaced it. The old file stays.");
    public static string LatencyTest => T("Проверка пинга", "Latency test");
    public static string PingMethod => T("Способ проверки", "Ping method");
    public static string PingHttp => T("HTTP через сервер — точнее всего, дольше", "HTTP through the server — most accurate, slower");
    public static string PingTcp => T("TCP — время соединения с сервером", "TCP — time to connect to the server");
    public static string PingTls => T("TLS — соединение и TLS-рукопожатие", "TLS — connection and TLS handshake");
    public static string SortByPing => T("Сортировать по пингу", "Sort by ping");
    public static string SortByPingHint => T("Быстрые серверы — вверху списка на «Главной», в «Подписках» и в меню трея. Непроверенные и недоступные — внизу. Сама подписка не меняется", "Fastest servers first on Home, in Subscriptions and in the tray menu; untested and unreachable ones last. The subscription itself is not changed");
    public static string AppSection => T("Программа", "App");
    public static string OnClose => T("При закрытии окна", "When the window is closed");
    public static string CloseToTray => T("Сворачивать в трей", "Hide to the tray");
    public static string CloseToTrayHint => T("Подключение продолжает работать, значок остаётся в трее", "The connection keeps working, the icon stays in the tray");
    public static string CloseExits => T("Выходить и отключаться", "Quit and disconnect");
    public static string CloseExitsHint => T("Закрытие окна отключает и закрывает ShrimpNG", "Closing the window disconnects and quits ShrimpNG");
    public static string TrayMonochrome => T("Одноцветный значок в трее", "Monochrome tray icon");
    public static string TrayMonochromeHint => T("Креветка всегда одного цвета и не показывает состояние подключения", "The shrimp is always one colour and doesn't show the connection state");
    public static string Theme => T("Тема", "Theme");
    public static string ThemeSystem => T("Как в Windows", "Same as Windows");
    public static string ThemeLight => T("Светлая", "Light");
    public static string ThemeDark => T("Тёмная", "Dark");
    public static string SystemLanguage => T("Язык как в Windows", "Same language as Windows");
    public static string SystemLanguageHint => T("Русский, если Windows на русском или в ней выбрана страна СНГ. Иначе English", "Russian if Windows is in Russian or set to a CIS country, English otherwise");
    public static string On => T("Вкл.", "On");
    public static string Off => T("Откл.", "Off");
    public static string LanguageTitle => T("Язык", "Language");
    public static string About => T("О программе", "About");
    public static string CoreSection => T("Ядро", "Core");
    public static string CoreEngine => T("Ядро", "Core");
    /// <summary>
    /// T picks the template first, then string.Format fills {0}. This lets the core name sit in a
    /// different place in each language, as AboutCore below shows with "Ядро {0}" against "{0}
    /// core".
    /// </summary>
    public static string CoreInUse(string core) => string.Format(T("Сейчас используется ядро {0}", "Currently using the {0} core"), core);
    /// <summary>
    /// Same two-step formatting as CoreInUse, so "Xray" gives "Xray core" in English and puts the
    /// name after the word in Russian.
    /// </summary>
    public static string AboutCore(string core) => string.Format(T("Ядро {0}", "{0} core"), core);
    public static string Service => T("Служба ShrimpNG", "ShrimpNG service");
    public static string ServiceDown => T("Нет связи", "No connection");
    /// <summary>
    /// xray is the version text appended untranslated after the fixed "Xray " label.
    /// </summary>
    public static string ServiceRunning(string xray) => T("Работает · Xray ", "Running · Xray ") + xray;

    // Журнал и история подключений.
    public static string Log => T("Журнал", "Log");
    public static string Recording => T("Запись", "Recording");
    public static string LogLevel => T("Уровень логов", "Log level");
    public static string LogLevelHint => T("Меняется сразу, без переподключения", "Takes effect at once, no reconnect needed");

    /// <summary>
    /// A new array is created on every read, so each read carries the current language and a caller
    /// that changes its copy cannot affect others. The five entries run from nothing recorded up to
    /// everything the core writes, so verbosity rises with the index.
    /// </summary>
    public static string[] LogLevels => new[]
    {
        T("Выключены — ничего не записывается", "Off — nothing is recorded"),
        T("Только ошибки", "Errors only"),
        T("Предупреждения и ошибки", "Warnings and errors"),
        T("Подробно", "Detailed"),
        T("Отладка — всё, что пишет ядро", "Debug — everything the core writes"),
    };

    public static string ServiceGroup => T("Служба", "Service");
    public static string WholeServiceLog => T("Весь журнал службы", "The whole service log");
    public static string WholeServiceLogHint => T("Ядро и служба целиком, как в файле на диске", "The core and the service in full, as the file on disk has them");
    public static string Connections => T("Подключения", "Connections");
    public static string SessionsCount => T("Всего сессий", "Sessions");
    public static string AverageLength => T("Средняя длительность", "Average length");
    public static string SessionsEmpty => T("Подключений пока не было. Здесь появится каждое: сервер, подписка, время и логи за эту сессию.", "No connections yet. Each one will show up here: server, subscription, time and that session's log.");
    public static string SessionsOff => T("Логи выключены — история подключений не записывается.", "Logging is off — connection history isn't recorded.");
    public static string SessionNow => T("сейчас", "now");
    public static string SessionUntitled => T("Без названия", "Untitled");
    public static string ClearHistory => T("Очистить историю", "Clear history");
    public static string ClearHistoryConfirm => T("Удалить историю подключений и их логи? Текущее подключение останется.", "Delete the connection history and its logs? The current connection stays.");
    public static string LogClear => T("Очистить", "Clear");
    public static string SaveAs => T("Сохранить…", "Save…");

    // Идентификатор устройства и настройки разработчика.
    public static string DeviceId => T("ID устройства (HWID)", "Device ID (HWID)");
    public static string HwidSent => T("Отправляется серверам подписок", "Sent to subscription servers");
    public static string HwidNotSent => T("Не отправляется — выключено в настройках", "Not sent — turned off in settings");
    public static string Copy => T("Копировать", "Copy");
    public static string Copied => T("Скопировано", "Copied");
    public static string DeveloperSettings => T("Для разработчиков", "For developers");
    public static string CustomHwid => T("Свой HWID (необязательно)", "Custom HWID (optional)");
    public static string CustomHwidHint => T("Переопределить автоматический ID. Оставьте пустым для ID устройства.", "Override the auto-generated device ID. Leave empty to use the device identifier.");
    public static string DeveloperUnlocked => T("Настройки разработчика разблокированы", "Developer settings unlocked");

    /// <summary>
    /// Like ServersWillGo, the branches are split because the plural rules differ. English uses
    /// "click" only for exactly 1 and "clicks" otherwise, so both 0 and 2 give "clicks". Russian
    /// passes its three noun forms to Wording.Plural. Only the selected branch runs.
    /// </summary>
    public static string DeveloperSteps(int n) => IsEnglish
        ? $"{n} more {(n == 1 ? "click" : "clicks")} to unlock developer settings"
        : $"Ещё {n} {Wording.Plural(n, "нажатие", "нажатия", "нажатий")} для разблокировки настроек разработчика";
}

/// <summary>Язык текстов программы.</summary>
public enum UiLanguage { Russian, English }
