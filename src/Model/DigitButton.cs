/*
 * Lists the phone window's keys that code can press, for example when a feature code is dialed key
 * by key.
 */
namespace PC8824.Model
{
    /// <summary>
    /// The keys of the phone window.
    /// </summary>
    public enum DigitButton
    {
        /// <summary>
        /// one to nine must stay consecutive and in this order, since AutoCallUtils computes one +
        /// (c - '1'): '7' gives one + 6, which is seven.
        /// </summary>
        one, two, three, four, five, six, seven, eight, nine, zero, star, jing,
        f1, f2, f3, microphone, top, below, left, right, ok,
        Dss_1, Dss_2, Dss_3, Dss_4, Dss_5, Dss_6, Dss_7, Dss_8, Dss_9, Dss_10, Dss_11, Dss_12,
        Dss_13, Dss_14, Dss_15, Dss_16, Dss_17, Dss_18, Dss_19, Dss_20, Dss_21, Dss_22, Dss_23, Dss_24,
        ring, follow, page, temporaryLeave, function, retain, recall
    }
}
