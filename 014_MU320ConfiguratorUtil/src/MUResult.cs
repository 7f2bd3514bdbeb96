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
        RESULT_READ_SUBSCRIBED_IED_NOK
    }
}
