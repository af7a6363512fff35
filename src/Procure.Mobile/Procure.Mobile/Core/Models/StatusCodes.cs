namespace Procure.Models
{
    /// <summary>
    /// Same names and values as Procure.StatusCodes, but a distinct type, so values cross between
    /// the two only through an explicit cast.
    /// </summary>
    public enum StatusCodes : long
    {
        PENDING_SUBMITTED = 1, //DRAFT, Live Data Codes from Db (Passed from client site)
        PENDING_APPROVAL = 2, //Pending Approval
        APPROVAL_APPROVED = 3, //Approved
        APPROVAL_DENIED = 4, //Denied
        SUBMITTED = 5, //Submitted
        CLIENT_NOTE = 6, //CLient Note
        VENDOR_NOTE = 7, //Not in Maximo (actual value in Procure is 7)
        VENDOR_PO = 8, //PO Added
        VENDOR_ITEM = 9, //Vendor added Items
        VENDOR_RECEIVED = 10, //Received
        VENDOR_PROCESSING = 11, //Processing
        VENDOR_BACKORDERED = 12, //BackOrdered
        VENDOR_HOLD = 13, //Vendor HOLD
        VENDOR_SUBSITUTED = 14, //Direct 1:1 Substitution on behalf of client
        VENDOR_SUBSITUTION = 15, //Substitution Requested
        VENDOR_CANCELED = 16, //Vendor Cancelled
        CANCEL_ACK = 17, //Cancel Ack
        DELIVERY_DATE_CHANGED = 18, //Delivery Date Changed
        SHIPPING = 19,
        INVENTORY = 20,
        RETURNED = 21,
        VENDOR_REJECTED = 22, //Denied

        PARTIAL_SHIPPING = 23, //Upsates
        VENDOR_CHANGES = 24,
        PRICE_CHANGES = 25,
        QTY_CHANGES = 26,

        DELETED = 27,
        INVALID_PRODUCT = 28,
        INVALID_CONTRACT_PRICE = 29,
        INVOICED = 30,
        PARTIALLY_INVOICED = 31,
        FULLY_INVOICED = 32,
        PARTIALLY_INVOICED_CREDITS = 33,
        FULLY_INVOICED_CREDITS = 34,
        ORDERED = 35,
        OFFLINE_PO = 36,
        TRANSACTION_EDIT = 37,
        /// <summary>
        /// Numbering skips 38 to 40, and Enum.IsDefined is false for those and for the other gaps.
        /// </summary>
        N_A = 41, //Maximo value 41
        NOT_RECEIVED = 42, //Maximo value 42
        PARTIALLY_RECEIVED = 43, //Maximo value 43
        FULLY_RECEIVED = 44, //Maximo value 44
        RECEIVED_CODED = 45, //Maximo value 45

        /// <summary>
        /// The AP group starts at 50, which leaves 46 to 49 unnamed.
        /// </summary>
        READY_FOR_AP = 50,
        SENT_TO_AP = 51,
        AP_ACCRUAL = 52,

        MAX_FREIGHT_LIMIT = 60,
        MAX_FREIGHT_PERCENT = 61,
        SAC_LIMIT = 62,
        SAC_PERCENT = 63,
        FREE_FREIGHT_LIMIT = 64,
        FREE_FREIGHT_PERCENT = 65,
        TAX_LIMIT = 66,
        TAX_PERCENT = 67,

        HIGH_CONTRACT_PRICE = 68,
        LOW_CONTRACT_PRICE = 69,
        INVOICE_ONLY_TRANS = 70,
        VAR_WEIGHT_ITEM = 71,

        /// <summary>
        /// Named values here are spaced out as 80, 85 and 86, and the codes in between have no
        /// member.
        /// </summary>
        OPEN = 80,
        ONHOLD = 85,
        RELEASE = 86,

        INVOICE_APPROVED = 90,

        CLOSED = 99,

        UPDATE_INPROGRESS = 100

    }
}
