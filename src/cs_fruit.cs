using UnityEngine;

// SKII TREE FRUIT
    
public class cs_fruit: MonoBehaviour
{
    public int fruit_id;
    public int house_id;

    public void f_fruit_update (string new_value)
    {
        // House entry format is five leading characters, then "/quality/count"; quality holds one
        // digit per fruit slot.
        string current_value = cs_main.storage.house[house_id];
        string cq = "000";
        string cc = "0";

        if (current_value.Length > 5)
        {
            string[] accs = current_value.Split("/"[0]);

            if (accs.Length > 1) { cq = accs[1]; }
            if (accs.Length > 2) { cc = accs[2]; }
        }

        if (cq.Length < 3) {cq = "000";}

        // Replaces only this slot's digit; for example, "212" with new_value "0" on slot 1 gives
        // "202".
        if (fruit_id == 0) { cq = new_value + cq.Substring(1, 2); }
        else if (fruit_id == 1) { cq = cq.Substring(0, 1) + new_value + cq.Substring(2, 1); }
        else if (fruit_id == 2) { cq = cq.Substring(0, 2) + new_value; }

        // Update Memory
        cs_main.storage.house[house_id] = current_value.Substring(0, 5) + "/" + cq + "/" + cc;
    }
}
