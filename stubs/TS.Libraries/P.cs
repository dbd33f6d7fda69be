namespace TS { public class Placeholder {} }
