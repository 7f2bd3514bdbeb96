namespace MU320Configurator.Util
{
    /// <summary>
    /// Enumeration that holds all errors for states
    /// </summary>
    public enum MUResult : int
    {
        /// <summary>
        /// Operation completed with success
        /// </summary>
        RESULT_OK = 0,
        /// <summary>
        /// Operation not completed
        /// </summary>
        RESULT_NOK,
        /// <summary>
        /// Device disconnected
        /// </summary>
        RESULT_DISCONNECTED,
        /// <summary>
        /// Authentication fail
        /// </summary>
        RESULT_AUTHENTICATION_FAIL,
        /// <summary>
        /// Password expired
        /// </summary>
        RESULT_PASSWORD_EXPIRED,
        /// <summary>
        /// Invalid model
        /// </summary>
        RESULT_INVALID_MODEL,
        /// <summary>
        /// Invalid version
        /// </summary>
        RESULT_INVALID_VERSION,
        /// <summary>
        /// Invalid file
        /// </summary>
        RESULT_INVALID_FILE,
        /// <summary>
        /// Invalid equipment info
        /// </summary>
        RESULT_INVALID_EQUIPMENT_INFO,
        /// <summary>
        /// Incompatible firmware version
        /// </summary>
        RESULT_INCOMPATIBLE_FIRMWARE_VERSION,
        /// <summary>
        /// Read info fail
        /// </summary>
        RESULT_READ_INFO_NOK,
        /// <summary>
        /// Invalid log record format
        /// </summary>
        RESULT_INVALID_LOG_RECORD_FORMAT,
        /// <summary>
        /// Invalid downgrade
        /// </summary>
        RESULT_INVALID_DOWNGRADE,
        /// <summary>
        /// Backup configuration fail
        /// </summary>
        RESULT_BACKUP_CFG_NOK,
        /// <summary>
        /// Backup log fail
        /// </summary>
        RESULT_BACKUP_LOG_NOK,
        /// <summary>
        /// Invalid CRC
        /// </summary>
        RESULT_INVALID_CRC,
        /// <summary>
        /// Invalid serial number
        /// </summary>
        RESULT_INVALID_SERIAL_NUMBER,
        /// <summary>
        /// Invalid MAC address
        /// </summary>
        RESULT_INVALID_MAC_ADDRESS,
        /// <summary>
        /// Invalid HW revision
        /// </summary>
        RESULT_INVALID_HW_REVISION,
        /// <summary>
        /// Invalid FW version
        /// </summary>
        RESULT_INVALID_FW_REVISION,
        /// <summary>
        /// License update error
        /// </summary>
        RESULT_LICENSE_UPDATE_ERROR,
        /// <summary>
        /// License update IO error
        /// </summary>
        RESULT_LICENSE_UPDATE_IO_ERROR,
        /// <summary>
        /// License update error serial number
        /// </summary>
        RESULT_LICENSE_UPDATE_SERIAL_NUMBER_MISMATCH,
        /// <summary>
        /// License update error hardware license received from app does not match
        /// the one in the message
        /// </summary>
        RESULT_LICENSE_UPDATE_HW_LICENSE_MISMATCH,
        /// <summary>
        /// Driver error
        /// </summary>
        RESULT_DRIVER_NOK,
        /// <summary>
        /// RESULT_INVALID_DATASET_CONFIGURATION
        /// </summary>
        RESULT_INVALID_DATASET_CONFIGURATION,
        /// <summary>
        /// RESULT_READ_IO_STATUS_NOK
        /// </summary>
        RESULT_READ_IO_STATUS_NOK,
        /// <summary>
        /// RESULT_READ_ANALOG_STATUS_NOK
        /// </summary>
        RESULT_READ_ANALOG_STATUS_NOK,
        /// <summary>
        /// RESULT_READ_SUBSCRIBED_IED_NOK
        /// </summary>
        RESULT_READ_SUBSCRIBED_IED_NOK,
        /// <summary>
        /// License file refused by the device (signed_update_license exit 2)
        /// </summary>
        RESULT_WRONG_LICENSE_FILE,
        /// <summary>
        /// License file older than the installed one (signed_update_license exit 4)
        /// </summary>
        RESULT_OLD_LICENSE_FILE,
        /// <summary>
        /// License for a test application (signed_update_license exit 5)
        /// </summary>
        RESULT_INVALID_TEST_APPLICATION,
        /// <summary>
        /// The device log holds no record
        /// </summary>
        RESULT_EMPTY_LOG,

        // The names the callers use. Connections.Base.Result is this enum (a global using alias),
        // so what a connection returns compares equal to the names the callers test it against.

        /// <summary>Operation completed with success</summary>
        OK = RESULT_OK,
        Success = RESULT_OK,
        SUCCESS = RESULT_OK,
        MUX0000MU320_SUCCESS = RESULT_OK,
        MUFileCopyOK = RESULT_OK,

        /// <summary>Operation not completed (a command or transfer failed)</summary>
        Failed = RESULT_NOK,
        FAILED = RESULT_NOK,
        FAILURE = RESULT_NOK,
        Fail = RESULT_NOK,
        CommandFailed = RESULT_NOK,
        UnknownError = RESULT_NOK,
        UNDEFINED = RESULT_NOK,
        Cancel = RESULT_NOK,
        MuCommunicationError = RESULT_NOK,
        MUFileCopyError = RESULT_NOK,
        MUX0001MU320_INTERNAL_ERROR = RESULT_NOK,

        /// <summary>No connection to the device: it could not be opened, or it was lost</summary>
        SessCloseExc = RESULT_DISCONNECTED,
        NotConnected = RESULT_DISCONNECTED,
        Disconnected = RESULT_DISCONNECTED,
        DeviceDisconnected = RESULT_DISCONNECTED,
        NoEquipmentDetected = RESULT_DISCONNECTED,
        NOT_CURRENTLY_CONNECTED = RESULT_DISCONNECTED,
        CONNECTION_LOST = RESULT_DISCONNECTED,
        CONNECTION_PROBLEM = RESULT_DISCONNECTED,
        CONNECTION_REFUSED = RESULT_DISCONNECTED,
        FailedToConnect = RESULT_DISCONNECTED,
        ConnectionFail = RESULT_DISCONNECTED,
        ConnectionError = RESULT_DISCONNECTED,
        Failure = RESULT_DISCONNECTED,
        MEDIATION_CONNECTION_ERROR = RESULT_DISCONNECTED,
        MUX0002HWTRANSP_CONNECTION_FAIL = RESULT_DISCONNECTED,

        /// <summary>Authentication fail (user or password refused)</summary>
        AuthFailed = RESULT_AUTHENTICATION_FAIL,
        AUTHENTICATION_ERROR = RESULT_AUTHENTICATION_FAIL,
        BAD_CREDENTIALS = RESULT_AUTHENTICATION_FAIL,
        InvalidUserOrPassword = RESULT_AUTHENTICATION_FAIL,
        AuthenticationFail = RESULT_AUTHENTICATION_FAIL,
        Authenticationfail = RESULT_AUTHENTICATION_FAIL,
        AuthenticationFailure = RESULT_AUTHENTICATION_FAIL,
        MUX0003HWTRANSP_AUTH_FAIL = RESULT_AUTHENTICATION_FAIL,

        /// <summary>The device information could not be read</summary>
        GENERIC_ERROR = RESULT_READ_INFO_NOK,
        READING_ERROR = RESULT_READ_INFO_NOK,
        ParsingError = RESULT_READ_INFO_NOK,
        InvalidDeviceInfo = RESULT_READ_INFO_NOK,
        ErrorSendingFile = RESULT_READ_INFO_NOK,
        UnableToReadFileFromRelay = RESULT_READ_INFO_NOK,
        GET_FILE_CONTENTS_FAILED = RESULT_READ_INFO_NOK,
        MUX0010CONFIG_TRANSFER_UNABLE_TO_READ_INFO = RESULT_READ_INFO_NOK,

        InvalidModel = RESULT_INVALID_MODEL,
        ModelIncompatible = RESULT_INVALID_MODEL,
        MUX0005CONFIG_TRANSFER_WARN_DIFFERENT_CORTEC = RESULT_INVALID_MODEL,
        InvalidConfigurationVersion = RESULT_INVALID_VERSION,
        CurrentSoftwareVersionIncompatible = RESULT_INVALID_VERSION,
        MUX0006CONFIG_TRANSFER_WARN_DIFFERENT_CONFIG_VERSION = RESULT_INVALID_VERSION,
        InvalidConfiguration = RESULT_INVALID_FILE,
        InvalidBackup = RESULT_INVALID_FILE,
        CONFIGURATION_NOT_VALID = RESULT_INVALID_FILE,
        MUX0007WARN_INVALID_CONFIGURATION = RESULT_INVALID_FILE,
        MUX0008WARN_DIFFERENT_EQUIPMENT_INFO = RESULT_INVALID_EQUIPMENT_INFO,
        SoftwareVersionIncompatible = RESULT_INCOMPATIBLE_FIRMWARE_VERSION,
        WrongLogFormat = RESULT_INVALID_LOG_RECORD_FORMAT,
        VersionIncompatible = RESULT_INVALID_DOWNGRADE,
        BackupError = RESULT_BACKUP_CFG_NOK,
        UnableToBackupConfiguration = RESULT_BACKUP_CFG_NOK,
        RECEIVED_CONFIGURATION_NOT_VALID = RESULT_BACKUP_CFG_NOK,
        UnableToBackupLog = RESULT_BACKUP_LOG_NOK,
        WrongCRC = RESULT_INVALID_CRC,
        WrongSerialNumber = RESULT_INVALID_SERIAL_NUMBER,
        WrongMACAddress = RESULT_INVALID_MAC_ADDRESS,
        WrongHWRevision = RESULT_INVALID_HW_REVISION,
        InvalidFirmwareVersion = RESULT_INVALID_FW_REVISION,
        LicenseError = RESULT_LICENSE_UPDATE_ERROR,
        ErrorUpdatingLicense = RESULT_LICENSE_UPDATE_ERROR,
        LicenseIOError = RESULT_LICENSE_UPDATE_IO_ERROR,
        LicenseSerialNumberMismatch = RESULT_LICENSE_UPDATE_SERIAL_NUMBER_MISMATCH,
        LicenseHwLicenseMismatch = RESULT_LICENSE_UPDATE_HW_LICENSE_MISMATCH,
        WrongLicenseFile = RESULT_WRONG_LICENSE_FILE,
        OldLicenseFile = RESULT_OLD_LICENSE_FILE,
        InvalidTestApplication = RESULT_INVALID_TEST_APPLICATION,
        EmptyLog = RESULT_EMPTY_LOG,

        /// <summary>No driver (and so no template or schema) for the configuration version</summary>
        SCHEMA_LOCATION_ISSUE = RESULT_DRIVER_NOK,
        UnsupportedConfigurationObject = RESULT_DRIVER_NOK,
        MUX0024CONFIG_TRANSFER_UNABLE_TO_READ_TEMPLATE_FILE = RESULT_DRIVER_NOK,

        /// <summary>Data without reference in datasets</summary>
        MUCommonConfigurationError = RESULT_INVALID_DATASET_CONFIGURATION,
        UpdateSuccessWithErrors = RESULT_INVALID_DATASET_CONFIGURATION,
        MUX0025SCL_DATA_DATASET_WITHOUT_DATA_SET_REFERENCE = RESULT_INVALID_DATASET_CONFIGURATION,
        BINARY_STATUS_ERROR = RESULT_READ_IO_STATUS_NOK,
        mubioexisError = RESULT_READ_IO_STATUS_NOK,
        mumetexisError = RESULT_READ_ANALOG_STATUS_NOK
    }
}
