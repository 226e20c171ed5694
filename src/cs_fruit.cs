/*
 * Writes one fruit's new level into the house storage string, which holds five leading characters
 * and then "/quality/count", where quality has one digit per fruit slot.
 */
using UnityEngine;

// SKII TREE FRUIT
    
public class cs_fruit: MonoBehaviour
{
    public int fruit_id;
    public int house_id;

    public void f_fruit_update (string new_value)
    {
        string current_value = cs_main.storage.house[house_id];
        string quality = "000";
        string count = "0";

        if (current_value.Length > 5)
        {
            string[] parts = current_value.Split("/"[0]);

            if (parts.Length > 1) { quality = parts[1]; }
            if (parts.Length > 2) { count = parts[2]; }
        }

        if (quality.Length < 3) {quality = "000";}

        // fruit_id picks the digit to replace: for quality "212", id 1 with new_value "0" gives
        // "202"; other ids leave it unchanged.
        if (fruit_id == 0) { quality = new_value + quality.Substring(1, 2); }
        else if (fruit_id == 1) { quality = quality.Substring(0, 1) + new_value + quality.Substring(2, 1); }
        else if (fruit_id == 2) { quality = quality.Substring(0, 2) + new_value; }

        // Update Memory
        cs_main.storage.house[house_id] = current_value.Substring(0, 5) + "/" + quality + "/" + count;
    }
}
