/*
 * A plain holder: it stores each value as text without parsing or checking it, so a caller that
 * sums or compares months has to convert the strings itself, and every property stays null until a
 * caller sets it.
 */
namespace BusinessLayer
{
    /// <summary>
    /// One subledger entry's monthly values: current year M01..M12, prior year M01PY..M12PY.
    /// </summary>
    public class MonthlyMovements
    {
        /// <summary>
        /// Because the values are strings, an empty month, a null month and a month of "0" are
        /// three different values here.
        /// </summary>
        public string M01 { get; set; }
        public string M02 { get; set; }
        public string M03 { get; set; }
        public string M04 { get; set; }
        public string M05 { get; set; }
        public string M06 { get; set; }
        public string M07 { get; set; }
        public string M08 { get; set; }
        public string M09 { get; set; }
        public string M10 { get; set; }
        public string M11 { get; set; }
        public string M12 { get; set; }
        public string M01PY { get; set; }
        public string M02PY { get; set; }
        public string M03PY { get; set; }
        public string M04PY { get; set; }
        public string M05PY { get; set; }
        public string M06PY { get; set; }
        public string M07PY { get; set; }
        public string M08PY { get; set; }
        public string M09PY { get; set; }
        public string M10PY { get; set; }
        public string M11PY { get; set; }
        public string M12PY { get; set; }
    }
}
