namespace POGO {
    /// <summary>
    /// The data of an online round
    /// </summary>
    public class VsOnlineData {
        public float WindSpeed;
    }
}
