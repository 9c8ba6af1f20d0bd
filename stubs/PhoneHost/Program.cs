// Stands in for the phone: the app's start. End of input closes the app.
using System;

namespace PhoneHost {
    public static class Program {
        public static void Main() {
            var phone = new Phone();
            Console.Write(phone.Show());
            string line;
            while (!phone.IsClosed && (line = Console.ReadLine()) != null) {
                phone.Command(line);
            }
            phone.Close();
        }
    }
}
