using System;

namespace Evaluater
{
    [Serializable]
    public class ESEEConst
    {
        /// <summary>
        /// Event kind codes 0 to 12; they are plain ints, so nothing checks a value against this
        /// list.
        /// </summary>
        public const int ISE_EVENT_NULL = 0;
        public const int ISE_EVENT_PROGRESS = 1;
        public const int ISE_EVENT_STATE = 2;
        public const int ISE_EVENT_ERROR = 3;
        public const int ISE_EVENT_SCORE = 4;
        public const int ISE_EVENT_WARNING = 5;
        public const int ISE_EVENT_ENDPOINT = 6;
        public const int ISE_EVENT_TRACKINFO = 7;
        public const int ISE_EVENT_EVALINFO = 8;
        public const int ISE_EVENT_RM_SCORE = 9;
        public const int ISE_EVENT_RM_ACC_SCORE = 10;
        public const int ISE_EVENT_RM_FLU_SCORE = 11;
        public const int ISE_EVENT_SLIGHT_WARNING = 12;

        /// <summary>
        /// State codes 0 to 5 overlap the event codes numerically, so a value means nothing without
        /// knowing which set it comes from.
        /// </summary>
        public const int EVENT_STATE_INITIALIZED = 0;
        public const int EVENT_STATE_EVALUATING = 1;
        public const int EVENT_STATE_PART_EVALUATED = 2;
        public const int EVENT_STATE_FINAL_EVALUATED = 3;
        public const int EVENT_STATE_CANCELLING = 4;
        public const int EVENT_STATE_CANCELLED = 5;

        /*impression result begin*/
        public const int ISE_RESULT_PHONE = 0x01;         /**< whether the result is an interpretation of sentence >*/
        /// <summary>
        /// These flags and PHONE above are single bits in the low four, so they never collide with
        /// the error bits; TONE | LONG_STOP gives 0x06.
        /// </summary>
        public const int ISE_RESULT_TONE = 0x02;          /**< whether the result is an interpretation of tone >*/
        public const int ISE_RESULT_LONG_STOP = 0x04;     /**< whether the reading has long stop >*/
        public const int ISE_RESULT_SHORT_STOP = 0x08;    /**< whrther the reading has short stop >*/

        /// <summary>
        /// NO_ERR is 0, so it can only be tested by equality, not by masking.
        /// </summary>
        public const int ISE_RESULT_NO_ERR = 0;           /**< no error in the reading >*/
        public const int ISE_RESULT_MISS = 0x00010;       /**< some characters missed in the reading >*/
        public const int ISE_RESULT_INSERT = 0x00020;     /**< some characters are read instead of reading the text >*/
        public const int ISE_RESULT_BACK = 0x00040;       /**< some characters are read many times in the reading >*/
        public const int ISE_RESULT_ERR = 0x08000;       /**< some errors in the reading >*/

    }
}
