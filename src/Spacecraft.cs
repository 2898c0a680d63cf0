/*
 * Two read-only data holders for a contact's name, address and mobile number. The values are set
 * once through the constructor and exposed only by getters. Spacecraft_New also takes an integer
 * image value and returns it through Image.
 */
using System;

namespace QuariRix
{
    class Spacecraft
    {
        /// <summary>
        /// These fields are written only in the constructor, so each instance keeps the values it
        /// was built with.
        /// </summary>
        String name;
        String address;
        String mobile;
        int image;

        public Spacecraft(String name, String address,String mobile)
        {
            this.name = name;
            this.address = address;
            this.mobile = mobile;
        }

        public string Name
        {
            get { return this.name; }
        }
        public string Address
        {
            get { return this.address; }
        }
        public string Mobile
        {
            get { return this.mobile; }
        }
    }
    class Spacecraft_New
    {
        String name;
        String address;
        String mobile;
        int image;

        public Spacecraft_New(String name, String address, String mobile,int image)
        {
            this.name = name;
            this.address = address;
            this.mobile = mobile;
            this.image = image;
        }

        public string Name
        {
            get { return this.name; }
        }
        public string Address
        {
            get { return this.address; }
        }
        public string Mobile
        {
            get { return this.mobile; }
        }
        /// <summary>
        /// Returns the constructor's int unchanged, with no range check.
        /// </summary>
        public int Image
        {
            get { return this.image; }
        }

    }
}
