namespace DocumentServer.Windows.Services;

public record SupportedLanguage(string Code, string FlagFile);

/// <summary>
/// Interface texts for every supported language. Russian is the fallback: a language or key that
/// is missing falls back to the Russian text, and a key missing there too is shown as the key.
/// </summary>
public class LocalizationService
{
    private const string FallbackLanguageCode = "ru";

    private static readonly Dictionary<string, Dictionary<string, string>> Texts = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ru"] = new()
        {
            ["address_local"] = "Адрес на этом компьютере",
            ["address_mobile"] = "Адрес для телефона (в той же сети Wi-Fi)",
            ["app_name"] = "MyDocs Server",
            ["button_cancel"] = "Отмена",
            ["button_copy"] = "Копировать адрес",
            ["button_ok"] = "ОК",
            ["button_open_browser"] = "Открыть в браузере",
            ["button_select_folder"] = "Выбрать папку",
            ["button_show_qr"] = "Показать QR-код",
            ["button_start"] = "Запустить сервер",
            ["button_stop"] = "Остановить сервер",
            ["firewall_help_link"] = "Телефон не открывает адрес?",
            ["firewall_help_text"] =
                "Если телефон в той же сети Wi-Fi не открывает адрес, скорее всего, порт блокирует брандмауэр Windows.\n\n" +
                "1. Убедитесь, что телефон и этот компьютер подключены к одной сети Wi-Fi.\n" +
                "2. В параметрах Windows выберите для этой сети профиль «Частная».\n" +
                "3. Если Windows спросит, разрешить ли MyDocs Server доступ к сети, разрешите доступ в частных сетях.\n" +
                "4. Или откройте «Монитор брандмауэра Защитника Windows в режиме повышенной безопасности», " +
                "выберите «Правила для входящих подключений» > «Создать правило», тип «Для порта», протокол TCP " +
                "и порт, указанный в этом окне, разрешите подключение для профиля «Частный» и задайте имя правила.\n\n" +
                "После этого снова откройте адрес на телефоне.",
            ["firewall_help_title"] = "Доступ с телефона через брандмауэр",
            ["firewall_hint"] = "Телефон должен быть подключён к той же сети Wi-Fi. Если он не может открыть адрес, разрешите порт в брандмауэре Windows для частной сети.",
            ["label_app_title"] = "Заголовок страницы",
            ["label_document_root"] = "Папка с документами",
            ["label_port"] = "Порт",
            ["msg_address_copied"] = "Адрес скопирован в буфер обмена.",
            ["msg_error"] = "Ошибка",
            ["msg_folder_not_found"] = "Выбранная папка не найдена. Выберите существующую папку.",
            ["msg_info"] = "Информация",
            ["msg_port_busy"] = "Порт {0} уже занят другой программой. Укажите другой порт.",
            ["msg_port_invalid"] = "Укажите порт от 1 до 65535.",
            ["msg_qr_failed"] = "Не удалось показать QR-код.",
            ["msg_select_folder"] = "Выберите папку с документами для общего доступа.",
            ["msg_server_running"] = "Сервер уже запущен.",
            ["msg_server_stopped"] = "Сервер остановлен.",
            ["msg_start_failed"] = "Не удалось запустить сервер. Подробности записаны в журнал.",
            ["msg_stop_failed"] = "Не удалось остановить сервер. Подробности записаны в журнал.",
            ["qr_heading"] = "Откройте документы на телефоне",
            ["qr_instruction"] = "Подключите телефон к той же сети Wi-Fi, что и этот компьютер, и отсканируйте QR-код камерой.",
            ["qr_select_prompt"] = "Выберите адрес в той же сети, что и телефон",
            ["qr_select_title"] = "Выбор адреса",
            ["qr_window_title"] = "QR-код для телефона",
            ["stats_current_traffic"] = "Текущий трафик",
            ["stats_files_served_today"] = "Файлов отдано сегодня",
            ["stats_group"] = "Статистика",
            ["stats_kb_per_sec"] = "КБ/с",
            ["stats_mb_per_sec"] = "МБ/с",
            ["stats_online_clients"] = "Клиентов онлайн",
            ["stats_recent_connections"] = "Последние подключения",
            ["stats_recent_files"] = "Последние файлы",
            ["stats_requests_per_min"] = "Запросов в минуту",
            ["status_prefix"] = "Состояние",
            ["status_running"] = "Работает",
            ["status_start_error"] = "Ошибка запуска",
            ["status_starting"] = "Запуск…",
            ["status_stopped"] = "Остановлен",
            ["status_stopping"] = "Остановка…",
            ["tray_balloon_text"] = "Программа продолжает работать в области уведомлений. Дважды щёлкните значок, чтобы открыть окно, или щёлкните правой кнопкой, чтобы выйти.",
            ["tray_balloon_title"] = "MyDocs Server работает в фоне",
            ["tray_exit"] = "Выход",
            ["tray_open"] = "Открыть",
            ["tray_start"] = "Запустить сервер",
            ["tray_stop"] = "Остановить сервер",
        },
        ["en"] = new()
        {
            ["address_local"] = "Address on this computer",
            ["address_mobile"] = "Address for phones (same Wi-Fi network)",
            ["app_name"] = "MyDocs Server",
            ["button_cancel"] = "Cancel",
            ["button_copy"] = "Copy address",
            ["button_ok"] = "OK",
            ["button_open_browser"] = "Open in browser",
            ["button_select_folder"] = "Choose folder",
            ["button_show_qr"] = "Show QR code",
            ["button_start"] = "Start server",
            ["button_stop"] = "Stop server",
            ["firewall_help_link"] = "Phone can't open the address?",
            ["firewall_help_text"] =
                "If a phone on the same Wi-Fi network cannot open the address, Windows Firewall is probably blocking the port.\n\n" +
                "1. Make sure the phone and this computer are connected to the same Wi-Fi network.\n" +
                "2. In Windows Settings, set this network's profile to Private.\n" +
                "3. If Windows asks whether MyDocs Server may use the network, allow it on private networks.\n" +
                "4. Or open \"Windows Defender Firewall with Advanced Security\", choose Inbound Rules > New Rule, " +
                "select Port, then TCP and the port shown in this window, allow the connection for the Private profile " +
                "and give the rule a name.\n\n" +
                "Then open the address on the phone again.",
            ["firewall_help_title"] = "Allowing phones through the firewall",
            ["firewall_hint"] = "The phone must be on the same Wi-Fi network. If it cannot open the address, allow the port in Windows Firewall for private networks.",
            ["label_app_title"] = "Page title",
            ["label_document_root"] = "Documents folder",
            ["label_port"] = "Port",
            ["msg_address_copied"] = "The address has been copied to the clipboard.",
            ["msg_error"] = "Error",
            ["msg_folder_not_found"] = "The selected folder was not found. Choose an existing folder.",
            ["msg_info"] = "Information",
            ["msg_port_busy"] = "Port {0} is already used by another program. Choose a different port.",
            ["msg_port_invalid"] = "Enter a port from 1 to 65535.",
            ["msg_qr_failed"] = "Could not show the QR code.",
            ["msg_select_folder"] = "Choose the folder of documents to share.",
            ["msg_server_running"] = "The server is already running.",
            ["msg_server_stopped"] = "The server is stopped.",
            ["msg_start_failed"] = "Could not start the server. Details have been written to the log.",
            ["msg_stop_failed"] = "Could not stop the server. Details have been written to the log.",
            ["qr_heading"] = "Open the documents on your phone",
            ["qr_instruction"] = "Connect your phone to the same Wi-Fi network as this computer and scan the QR code with the camera.",
            ["qr_select_prompt"] = "Choose the address on the same network as your phone",
            ["qr_select_title"] = "Choose address",
            ["qr_window_title"] = "QR code for phones",
            ["stats_current_traffic"] = "Current traffic",
            ["stats_files_served_today"] = "Files served today",
            ["stats_group"] = "Statistics",
            ["stats_kb_per_sec"] = "KB/s",
            ["stats_mb_per_sec"] = "MB/s",
            ["stats_online_clients"] = "Clients online",
            ["stats_recent_connections"] = "Recent connections",
            ["stats_recent_files"] = "Recent files",
            ["stats_requests_per_min"] = "Requests per minute",
            ["status_prefix"] = "Status",
            ["status_running"] = "Running",
            ["status_start_error"] = "Start error",
            ["status_starting"] = "Starting…",
            ["status_stopped"] = "Stopped",
            ["status_stopping"] = "Stopping…",
            ["tray_balloon_text"] = "The program keeps running in the notification area. Double-click the icon to open the window, or right-click it to exit.",
            ["tray_balloon_title"] = "MyDocs Server is running in the background",
            ["tray_exit"] = "Exit",
            ["tray_open"] = "Open",
            ["tray_start"] = "Start server",
            ["tray_stop"] = "Stop server",
        },
    };

    public IReadOnlyList<SupportedLanguage> Languages { get; } = [new("ru", "ru.svg"), new("en", "en.svg")];

    public string T(string languageCode, string key)
    {
        if (languageCode is not null
            && Texts.TryGetValue(languageCode, out var texts)
            && texts.TryGetValue(key, out var text))
        {
            return text;
        }

        return Texts[FallbackLanguageCode].TryGetValue(key, out var fallback) ? fallback : key;
    }
}
